/*
 * Tracks which animation plays, its current frame and the time left over. It advances by elapsed
 * game time inside Draw and then draws that frame's slice of the strip. Being a struct, each copy
 * keeps its own frame and time, so the holder must call it on its stored field rather than on a
 * copy. PlayAnimation must be called before Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
    /// <summary>
    /// Plays an animation: advances its frames unless paused and draws the current frame,
    /// mirrored while inverted.
    /// </summary>
    struct AnimationManager
    {
        private Animation mAnimation;
        private int mFrameIndex;
        private float mTime;
        private bool mIsPaused;

        public bool IsInverted { get; set; }

        /// <summary>
        /// Starts the animation from its first frame, unless it is already playing.
        /// </summary>
        public void PlayAnimation(Animation animation)
        {
            // This is a reference comparison: replaying the same instance keeps its frame, so
            // calling this every frame does not restart it.
            if (mAnimation == animation)
            {
                return;
            }

            mAnimation = animation;
            mFrameIndex = 0;
            mTime = 0;
        }

        public void PauseAnimation()
        {
            mIsPaused = true;
        }

        public void ResumeAnimation()
        {
            mIsPaused = false;
        }

        public void InvertAnimation()
        {
            IsInverted = !IsInverted;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Rectangle destination)
        {
            if (mAnimation == null)
            {
                throw new NotSupportedException("No animation is currently playing.");
            }

            if (!mIsPaused)
            {
                mTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Example: a FrameTime of 0.1 with 0.25 s elapsed steps two frames and leaves 0.05
                // s for the next draw.
                while (mTime > mAnimation.FrameTime)
                {
                    mTime -= mAnimation.FrameTime;

                    if (mAnimation.IsLooping)
                    {
                        mFrameIndex = (mFrameIndex + 1) % mAnimation.FrameCount;
                    }
                    else
                    {
                        // A non-looping animation stops on its last frame.
                        mFrameIndex = Math.Min(mFrameIndex + 1, mAnimation.FrameCount - 1);
                    }
                }
            }

            Rectangle source = new Rectangle(mFrameIndex * mAnimation.FrameSize, 0, mAnimation.FrameSize, mAnimation.FrameSize);
            SpriteEffects effects = IsInverted ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

            spriteBatch.Draw(mAnimation.Texture, destination, source, Color.White, 0f, Vector2.Zero, effects, 0f);
        }
    }
}
