using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
    /// <summary>
    /// The view on the level: the world position of the screen's top left corner, kept inside
    /// the level's bounds.
    /// </summary>
    class Camera
    {
        private Viewport mViewport;
        private Vector2 mStart;
        private Vector2 mPosition;

        public Camera(Viewport viewport, Vector2 start)
        {
            mViewport = viewport;
            mStart = start;
            mPosition = start;
        }

        public Vector2 Position
        {
            get { return mPosition; }
        }

        public Rectangle Bounds { get; set; }

        /// <summary>
        /// Moves the view, which never leaves the bounds nor goes above or left of 0.
        /// </summary>
        public void Move(Vector2 amount)
        {
            mPosition += amount;
            mPosition.X = MathHelper.Clamp(mPosition.X, Math.Max(0, Bounds.Left), Math.Max(0, Bounds.Right - mViewport.Width));
            mPosition.Y = MathHelper.Clamp(mPosition.Y, Math.Max(0, Bounds.Top), Math.Max(0, Bounds.Bottom - mViewport.Height));
        }

        public void Reset()
        {
            mPosition = mStart;
        }

        public Matrix GetViewMatrix()
        {
            return Matrix.CreateTranslation(-mPosition.X, -mPosition.Y, 0);
        }
    }
}
