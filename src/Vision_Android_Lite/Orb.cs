/*
 * Represents a collectible orb in a level. The constructor stores the level and position, loads
 * the orb sprite sheet and starts its animation. Draw renders it at tile size until Collected is
 * set, and BoundingRectangle gives a smaller hit area.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vision_Android;

namespace Vision_Android_Lite
{
    class Orb
    {
        //Declare all the fields
        private Level mLevel;
        private Vector2 mOrbPosition;
        private AnimationManager mAnimatedOrb;
        private Animation mOrbAnimation;
        private bool mHasBeenCollected;

        //Declare getters and setters
        public Level Level
        {
            get { return mLevel; }
        }

        public Vector2 Position
        {
            set { mOrbPosition = value; }
            get { return mOrbPosition; }
        }

        public bool Collected
        {
            set { mHasBeenCollected = value; }
            get { return mHasBeenCollected; }
        }

        public Rectangle BoundingRectangle
        {
            get
            {
                // The hit box is inset by a quarter tile on each side, so it is half a tile square
                // and centred; with a 40-pixel tile at X 100 it spans 110 to 130.
                int left = (int)Position.X + Tile.Width / 4;
                int top = (int)Position.Y + Tile.Height / 4;
                return new Rectangle(left, top, Tile.Width / 2, Tile.Height / 2);
            }
        }

        /// <summary>
        /// The level must be stored before LoadContent runs, because loading reads the texture
        /// through mLevel.ContentManager.
        /// </summary>
        public Orb(Level level, Vector2 position)
        {
            //Level
            mLevel = level;
            //Position
            mOrbPosition = position;
            //Call LoadContent
            LoadContent();
            //Play the orb animation
            mAnimatedOrb.PlayAnimation(mOrbAnimation);
        }

        public void LoadContent()
        {
            mOrbAnimation = new Animation(mLevel.ContentManager.Load<Texture2D>("Sprites/Orb/orb"), 0.045f, true); 
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // A collected orb is skipped but keeps its position and animation state.
            if (!mHasBeenCollected)
            {
                //Create a rectangle around the Orb
                Rectangle destination = new Rectangle(Convert.ToInt32(mOrbPosition.X), Convert.ToInt32(mOrbPosition.Y), Tile.Width, Tile.Height);

                //Draw the spritesheet
                mAnimatedOrb.Draw(gameTime, spriteBatch, mOrbPosition, destination);
            }
        }
    }
}
