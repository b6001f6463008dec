/*
 * Describes one texture as a strip of square frames, with the seconds each frame lasts and whether
 * playback wraps.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
    /// <summary>
    /// A strip of square frames side by side in one texture.
    /// </summary>
    class Animation
    {
        public Animation(Texture2D texture, float frameTime, bool isLooping)
        {
            Texture = texture;
            FrameTime = frameTime;
            IsLooping = isLooping;
        }

        public Texture2D Texture { get; private set; }

        public float FrameTime { get; private set; }

        public bool IsLooping { get; private set; }

        public int FrameSize
        {
            get { return Texture.Height; }
        }

        /// <summary>
        /// The side is the height, so a 384x64 strip gives six frames, and any leftover width is
        /// dropped by the integer division.
        /// </summary>
        public int FrameCount
        {
            get { return Texture.Width / FrameSize; }
        }
    }
}
