using System;
using Microsoft.Xna.Framework;

namespace Vision_Android
{
    static class RectangleExtensions
    {
        /// <summary>
        /// How far a must move on each axis to stop overlapping b: positive when a's centre lies
        /// right of or below b's, zero when they do not overlap.
        /// </summary>
        public static Vector2 GetIntersectionDepth(this Rectangle a, Rectangle b)
        {
            Vector2 halfA = new Vector2(a.Width, a.Height) / 2f;
            Vector2 halfB = new Vector2(b.Width, b.Height) / 2f;
            Vector2 distance = new Vector2(a.Left, a.Top) + halfA - (new Vector2(b.Left, b.Top) + halfB);
            Vector2 minimumDistance = halfA + halfB;

            if (Math.Abs(distance.X) >= minimumDistance.X || Math.Abs(distance.Y) >= minimumDistance.Y)
            {
                return Vector2.Zero;
            }

            return new Vector2(distance.X > 0 ? minimumDistance.X - distance.X : -minimumDistance.X - distance.X,
                distance.Y > 0 ? minimumDistance.Y - distance.Y : -minimumDistance.Y - distance.Y);
        }
    }
}
