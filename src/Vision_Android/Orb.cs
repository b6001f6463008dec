/*
 * A collectible orb placed at a level position, drawn as a looping tile-sized animation until it
 * is marked collected, with a smaller centred hit box for collision checks.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
    class Orb
    {
        Level mLevel;

        Vector2 mOrbPosition;

        AnimationManager mAnimatedOrb;
        Animation mOrbAnimation;

        bool mHasBeenCollected;

        public Level Level { get { return mLevel; } }

        public Vector2 Position
        {
            get { return mOrbPosition; }
            set { mOrbPosition = value; }
        }

        public bool Collected
        {
            get { return mHasBeenCollected; }
            set { mHasBeenCollected = value; }
        }

        /// <summary>
        /// The hit box is inset by a quarter tile on each side, so with a 40-pixel tile an orb at X
        /// = 100 spans 110 to 130; it ignores Collected.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                int left = (int)Position.X + Tile.Width / 4;
                int top = (int)Position.Y + Tile.Height / 4;

                return new Rectangle(left, top, Tile.Width / 2, Tile.Height / 2);
            }
        }

        public Orb(Level level, Vector2 position)
        {
            mLevel = level;
            mOrbPosition = position;

            // LoadContent must run first because it creates mOrbAnimation, which the next line
            // starts playing.
            LoadContent();
            mAnimatedOrb.PlayAnimation(mOrbAnimation);
        }

        public void LoadContent()
        {
            // Needs mLevel set beforehand, since the texture comes through the level's content
            // manager.
            mOrbAnimation = new Animation(mLevel.ContentManager.Load<Texture2D>("Sprites/Orb/orb"), 0.045f, true);
            
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!mHasBeenCollected)
            {
                // Convert.ToInt32 rounds to nearest, while BoundingRectangle truncates, so the two
                // can differ by a pixel.
                Rectangle destination = new Rectangle(Convert.ToInt32(mOrbPosition.X), Convert.ToInt32(mOrbPosition.Y), Tile.Width, Tile.Height);
                mAnimatedOrb.Draw(gameTime, spriteBatch, mOrbPosition, destination);
                
            }
        }
    }
}
