namespace Vision_Android
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    #endregion

    class Player
    {
        #region Fields

        // Contain player placement position by tile
        public const int mPlayerBorder = 2;

        // Template variables for Level, Camera and Position
        Level mLevel;
        Vector2 mCameraPosition;
        Vector2 mPlayerPosition;

        // Manages and draws the player's animations
        AnimationManager mAnimatedPlayer;
        public Vector2 mPlayerSize;

        // Animation for moving and death animation
        Animation mMovementAnimation;
        Animation mDeathAnimation;

        // Boolean to determine if the player is near a corner of a rectangle
        bool mIsApproachingCorner;

        // Boolean to check if player is alive
        bool mIsAlive;

        // Boolean to check if player reached level exit
        bool mExitReached;

        // Boolean to determine if the player is on a surface
        bool mIsOnSurface;

        // Boolean to determine if the player is in the process of changing the surface
        bool mIsChangingContactSurface;

        // The player's velocity
        Vector2 mVelocity;
        float mAcceleration;
        float mMaximumSpeed;
        float mMovementSpeed;
        float mDefaultVelocity;
        float mDefaultMovementSpeed;
        float mBoostMultiplier;
        float mScrollMultiplier;

        // Boolean to determine if the player is on the new platform
        public bool mIsOnPlatform;

        // Boolean to check if the player is adjusting
        bool mIsAdjusting;

        // Variable to store the starting contact surface of the player
        ContactSurface mStartingContactSurface;

        // Boolean used to determine if the player should change sides when landing on seperate surface
        bool mChangeWhenLand;

        // Counter to determine how many times player used boost
        int mBoostCounter;
        #endregion

        #region Properties

        // Property used to retrieve the level of the player
        public Level Level
        {
            get { return mLevel; }
        }

        // Property used to update and retrieve the position of the player
        public Vector2 Position
        {
            get { return mPlayerPosition; }
            set { mPlayerPosition = value; }
        }

        // Property used to set and get the corner approach boolean
        public bool IsApproachingCorner
        {
            get { return mIsApproachingCorner; }
            set { mIsApproachingCorner = value; }
        }

        // Property used to retrieve players status of being alive
        public bool IsAlive
        {
            get { return mIsAlive; }
        }

        // Property used to retrieve boolean check if player reached exit
        public bool ExitReached
        {
            get { return mExitReached; }
        }

        // Property used to update player contact
        public ContactSurface ContactSurface
        {
            get;
            set;
        }

        // Property used to retrieve if player is on surface
        public bool IsOnSurface
        {
            get { return mIsOnSurface; }
        }
        #endregion

        #region Properties

        // Property used to retrieve and update players velocity
        public Vector2 Velocity
        {
            get { return mVelocity; }
            set { mVelocity = value; }
        }

        // Property used to retrieve the scroll multiplier
        public float ScrollMultiplier
        {
            get { return mScrollMultiplier; }
        }
        #endregion

        #region Initialization

        // Initializes the player
        public Player(Level level, Vector2 startPosition, ContactSurface startingContactSurface)
        {
            // Sets the player's level level
            mLevel = level;

            // Loads the player content
            LoadContent();

            // Sets the speed values
            SetSpeedValues();

            // The starting surface is kept so callers can reset to it later.
            mStartingContactSurface = startingContactSurface;

            Reset(startPosition, mStartingContactSurface);
        }

        // Sets the speed value for diferent situations
        private void SetSpeedValues()
        {
            // All speeds scale with the horizontal resolution differential, including the vertical
            // ones, so on-screen speed follows screen width.
            mAcceleration = 1320 * DisplayUtils.HorizontalResolutionDifferential;
            mMaximumSpeed = 1060 * DisplayUtils.HorizontalResolutionDifferential;
            mMovementSpeed = 13 * DisplayUtils.HorizontalResolutionDifferential;
            mDefaultVelocity = 500 * DisplayUtils.HorizontalResolutionDifferential;

            // This is captured after scaling so ResetSpeed restores the scaled value, not the raw
            // 13.
            mDefaultMovementSpeed = mMovementSpeed;
        }

        // Changes scroll direction of the player based into the current level direction
        public void ChangeScrollDirection()
        {
            // If the level direction is left or right, reset the horizontal velocity
            if (Level.ScrollDirection == ScrollDirection.Left || Level.ScrollDirection == ScrollDirection.Right)
            {
                // Only the axis of the new scroll direction is set back to 500 scaled. The other
                // axis keeps its velocity. The constants match SetSpeedValues and do not include
                // any boost already applied.
                mAcceleration = 1320 * DisplayUtils.HorizontalResolutionDifferential;
                mMaximumSpeed = 1060 * DisplayUtils.HorizontalResolutionDifferential;
                mMovementSpeed = 13 * DisplayUtils.HorizontalResolutionDifferential;
                mVelocity.X = 500 * DisplayUtils.HorizontalResolutionDifferential;
            }
            // Otherwise, reset the vertical velocity
            else
            {
                mAcceleration = 1320 * DisplayUtils.HorizontalResolutionDifferential;
                mMaximumSpeed = 1060 * DisplayUtils.HorizontalResolutionDifferential;
                mMovementSpeed = 13 * DisplayUtils.HorizontalResolutionDifferential;
                mVelocity.Y = 500 * DisplayUtils.HorizontalResolutionDifferential;
            }
        }

        // Resets the player at the start of the level.
        public void Reset(Vector2 startPosition, ContactSurface startingContactSurface)
        {
            // Sets the player's start position and camera position
            mPlayerPosition = startPosition;
            // The camera is read here so bounds are valid even before the first Update.
            mCameraPosition = mLevel.Camera.Position;

            // Sets the player's status to true
            mIsAlive = true;

            // Default starting surface of the player
            ContactSurface = startingContactSurface;

            // Set default values to the player
            mIsOnSurface = true;
            mIsOnPlatform = false;
            mIsChangingContactSurface = false;
            mIsApproachingCorner = false;
            mIsAdjusting = false;
            mExitReached = false;
            mAnimatedPlayer.PlayAnimation(mMovementAnimation);
            mAnimatedPlayer.ResumeAnimation();
            mAnimatedPlayer.IsInverted = false;
            // Both axes start at the default velocity, so whichever axis the level scrolls along
            // begins at the same speed.
            mVelocity = new Vector2(mDefaultVelocity);
            mChangeWhenLand = false;
            // The scroll multiplier returns to 1 on reset even though ResetSpeed does not touch
            // it.
            mScrollMultiplier = 1.0f;
            // Sets values to default
            ResetSpeed();
        }

        // Instantiates the player content objects
        public void LoadContent()
        {
            // Loads the player's movement and death animation
            mMovementAnimation = new Animation(mLevel.ContentManager.Load<Texture2D>("Sprites/Player/player_moving"), 0.009f, true);
            mDeathAnimation = new Animation(mLevel.ContentManager.Load<Texture2D>("Sprites/Player/player_death"), 0.04f, false);

            // Calculates the player's size
            mPlayerSize = new Vector2((Tile.Width - 4), (Tile.Height - 4));
        }
        #endregion

        #region Update and Draw

        // Draws the player within the player bounds
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Draws the player
            Vector2 playerPosition = mPlayerPosition + mCameraPosition;
            // The sprite is drawn at full tile size from the same corner as the collision box, so
            // it extends 4 pixels past the box on the right and bottom. Convert.ToInt32 rounds to
            // the nearest whole number, ties going to even, while GetPlayerBounds truncates. The
            // two can differ by a pixel.
            Rectangle spriteBox = new Rectangle(Convert.ToInt32(playerPosition.X), Convert.ToInt32(playerPosition.Y), Tile.Width, Tile.Height);
            mAnimatedPlayer.Draw(gameTime, spriteBatch, playerPosition, spriteBox);
        }

        // Updates the player position
        public void Update(GameTime gameTime)
        {
            // If the player has landed and a surface change was requested in the air, change the surface
            if (mIsOnSurface && mChangeWhenLand)
            {
                // A tap made in the air is applied on the first update after landing. This happens
                // before physics, so the flip moves the player in the same frame.
                ChangeContactSurface();
                mChangeWhenLand = false;
            }

            // Sets the camera position to the level's camera position
            mCameraPosition = mLevel.Camera.Position;

            ApplyPhysics(gameTime);
            MovePlayer(gameTime);
        }

        // Method does all input related calculations
        public void HandleInput()
        {
            // A tap while grounded flips the surface at once. A tap in the air is remembered, and
            // only one is kept however many taps arrive.
            if (mIsOnSurface)
            {
                ChangeContactSurface();
            }
            else
            {
                mChangeWhenLand = true;
            }
        }

        // Changes the players surface
        private void ChangeContactSurface()
        {
            // Sets the player's next contact surface
            if (ContactSurface == ContactSurface.Top)
            {
                ContactSurface = ContactSurface.Bottom;
            }
            else if (ContactSurface == ContactSurface.Right)
            {
                ContactSurface = ContactSurface.Left;
            }
            else if (ContactSurface == ContactSurface.Bottom)
            {
                ContactSurface = ContactSurface.Top;
            }
            else if (ContactSurface == ContactSurface.Left)
            {
                ContactSurface = ContactSurface.Right;
            }

            mIsChangingContactSurface = true;
            mIsAdjusting = false;
            // The animation stays paused until a collision case resumes it on landing.
            mAnimatedPlayer.PauseAnimation();
            mAnimatedPlayer.InvertAnimation();
            mVelocity = new Vector2(mDefaultVelocity);
        }

        // Applies physics on the player
        private void ApplyPhysics(GameTime gameTime)
        {
            // Gets the elapsed time using how much time the last frame was took
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The position is saved before any movement so the per-axis check after collisions can
            // tell whether the player actually moved.
            Vector2 previousPosition = mPlayerPosition;

            // Clamps the velocity
            mVelocity.X = MathHelper.Clamp((mVelocity.X + (elapsed * mAcceleration)), -mMaximumSpeed, mMaximumSpeed);
            mVelocity.Y = MathHelper.Clamp((mVelocity.Y + (elapsed * mAcceleration)), -mMaximumSpeed, mMaximumSpeed);

            #region Changing Contact Surface Position

            // If the player is changing the contact surface
            if (mIsChangingContactSurface)
            {
                // If the player's surface is left, translate the player's X position to the left
                if (ContactSurface == ContactSurface.Left)
                {
                    // Displacement is rounded to whole pixels. For example, 500 × 0.0167 = 8.35
                    // moves 8 pixels. At very small elapsed times a step can round to zero, and
                    // the velocity then resets below.
                    mPlayerPosition.X -= (float)Math.Round(mVelocity.X * elapsed);
                }
                // If the player's surface is right, translate the player's X position to the right
                else if (ContactSurface == ContactSurface.Right)
                {
                    mPlayerPosition.X += (float)Math.Round(mVelocity.X * elapsed);
                }
                // If the player's surface is top, translate the player's Y position to the top
                else if (ContactSurface == ContactSurface.Top)
                {
                    mPlayerPosition.Y -= (float)Math.Round(mVelocity.Y * elapsed);
                }
                // If the player's is bottom, translate the player's Y position to the bottom
                else if (ContactSurface == ContactSurface.Bottom)
                {
                    mPlayerPosition.Y += (float)Math.Round(mVelocity.Y * elapsed);
                }

                // Updates the player's surface booleans
                if (!mIsAdjusting)
                {
                    mIsOnSurface = false;
                    mIsOnPlatform = false;
                }
            }
            #endregion

            #region Applying Boost When Turning Corner
            // If the player is approaching a corner
            if (mIsApproachingCorner)
            {
                // If the player's direction is Up, increase the speed in upwards direction
                if (mLevel.ScrollDirection == ScrollDirection.Up)
                {
                    mPlayerPosition.Y -= (float)Math.Round(mVelocity.Y * elapsed * mBoostMultiplier);
                }
                // If the player's direction is Right, increase the speed in the right direction
                else if (mLevel.ScrollDirection == ScrollDirection.Right)
                {
                    mPlayerPosition.X += (float)Math.Round(mVelocity.X * elapsed * mBoostMultiplier);
                }
                // If the player's direction is Down, increase the speed in the down direction
                else if (mLevel.ScrollDirection == ScrollDirection.Down)
                {
                    mPlayerPosition.Y += (float)Math.Round(mVelocity.Y * elapsed * mBoostMultiplier);
                }
                // If the player's direction is Left, increase the speed in the left direction
                else if (mLevel.ScrollDirection == ScrollDirection.Left)
                {
                    mPlayerPosition.X -= (float)Math.Round(mVelocity.X * elapsed * mBoostMultiplier);
                }
            }
            #endregion

            // Collisions run after both movements so push-out corrects the combined step. This
            // must come before the velocity check below, because a blocked move is undone here.
            HandleCollisions();

            // If an axis ended where it began, whether it never moved or was pushed back by a
            // collision, its velocity drops to the default. Speed only builds up while the player
            // actually travels along that axis.
            if (mPlayerPosition.X == previousPosition.X)
            {
                mVelocity.X = mDefaultVelocity;
            }

            if (mPlayerPosition.Y == previousPosition.Y)
            {
                mVelocity.Y = mDefaultVelocity;
            }
        }

        // Moves the player based into the direction of the level
        private void MovePlayer(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // If the level direction is up and the player is not on top border
            if (mLevel.ScrollDirection == ScrollDirection.Up && mPlayerPosition.Y > mLevel.mViewport.Height - (mLevel.mViewport.Height / 3.5f))
            {
                // Moves the player up
                mPlayerPosition.Y -= (elapsed * mMovementSpeed);
            }
            // If the level is moving right and the player is not on left border
            else if (mLevel.ScrollDirection == ScrollDirection.Right && mPlayerPosition.X < (mLevel.mViewport.Width / 3.5f))
            {
                // Moves the player to the right
                mPlayerPosition.X += (elapsed * mMovementSpeed);
            }
            // If the level is moving down and the player is not on the bottom border
            else if (mLevel.ScrollDirection == ScrollDirection.Down && mPlayerPosition.Y < (mLevel.mViewport.Height / 3.5f))
            {
                // Moves the player down
                mPlayerPosition.Y += (elapsed * mMovementSpeed);
            }
            // If the level is moving left and the player is not on the border
            else if (mLevel.ScrollDirection == ScrollDirection.Left && mPlayerPosition.X > mLevel.mViewport.Width - (mLevel.mViewport.Width / 3.5f))
            {
                // Move the player to the left
                mPlayerPosition.X -= (elapsed * mMovementSpeed);
            }
        }

        // Handles the collision of the tiles
        private void HandleCollisions()
        {
            // Gets the player players bounds from his position
            Rectangle bounds = GetPlayerBounds();

            // Calculates the range of tiles the player overlaps
            int topTileIndex = bounds.Top / Tile.Height;
            // Ceiling minus one keeps an edge that lies exactly on a tile boundary out of the next
            // row. For example, with a tile height of 32 and bounds.Bottom = 64, this gives
            // ceil(2) - 1 = 1, not 2. Without the minus one, a player resting flush on a tile row
            // would also test the row below it.
            int bottomTileIndex = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;
            int leftTileIndex = bounds.Left / Tile.Width;
            // The same rule applies horizontally: a right edge at an exact multiple of Tile.Width
            // does not pull in the next column.
            int rightTileIndex = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;

            // Loops through every tile
            for (int y = topTileIndex; y <= bottomTileIndex; y++)
            {
                for (int x = leftTileIndex; x <= rightTileIndex; x++)
                {
                    // Determines the type of the current tile
                    TileCollision collision = mLevel.GetTileCollision(x, y);

                    // Each case that moves the player refreshes `bounds` before it breaks. This
                    // lets later tiles in the same pass test against the corrected position, so
                    // resolution order follows the loop order: rows top to bottom, then columns
                    // left to right.
                    switch (collision)
                    {

                        #region Impassable Collision

                        // If the player collides with impassable
                        case TileCollision.Impassable:
                            {
                                // Gets the rectangle coordinates from the tile rectangle
                                Rectangle tileBounds = mLevel.GetTileBounds(x, y);

                                // Calculates the intersecting depths between player and tile
                                Vector2 depth = bounds.GetIntersectionDepth(tileBounds);

                                // If the player collides
                                if (depth != Vector2.Zero)
                                {
                                    // If the players contact surface is left
                                    if (ContactSurface == ContactSurface.Left)
                                    {
                                        // Moves the player X position into the right direction, because if the player is on impassable he will always move left
                                        if (depth.X > 0)
                                        {
                                            mPlayerPosition.X += depth.X;
                                        }
                                        // Otherwise, move the player into the left direction
                                        else
                                        {
                                            mPlayerPosition.X -= depth.X;
                                        }
                                    }
                                    // If the player's contact surface is right
                                    else if (ContactSurface == ContactSurface.Right)
                                    {
                                        // Moves the player X position into the left direction, because if the player is on impassable he will always move right
                                        if (depth.X > 0)
                                        {
                                            mPlayerPosition.X -= depth.X;
                                        }
                                        // Otherwise, move the player into the right direction
                                        else
                                        {
                                            mPlayerPosition.X += depth.X;
                                        }
                                    }
                                    // If the player's contact surface is top
                                    else if (ContactSurface == ContactSurface.Top)
                                    {
                                        // Moves the player Y position to the bottom direction, because if the player is on impassable he will always move to the top
                                        if (depth.Y > 0)
                                        {
                                            mPlayerPosition.Y += depth.Y;
                                        }
                                        // Otherwise, move the player to the top direction
                                        else
                                        {
                                            mPlayerPosition.Y -= depth.Y;
                                        }
                                    }
                                    // If the player's contact surface is bottom
                                    else if (ContactSurface == ContactSurface.Bottom)
                                    {
                                        // Moves the player Y position to the top direction, because if the player is on impassable he will always move to the bottom
                                        if (depth.Y > 0)
                                        {
                                            mPlayerPosition.Y -= depth.Y;
                                        }
                                        // Otherwise, move the player to the bottom direction
                                        else
                                        {
                                            mPlayerPosition.Y += depth.Y;
                                        }
                                    }
                                }

                                // Updates the player's surface boolean
                                mIsOnSurface = true;
                                mIsChangingContactSurface = false;
                                mIsOnPlatform = false;
                                mIsAdjusting = false;
                                mAnimatedPlayer.ResumeAnimation();

                                // Gets the player players bounds from his position
                                bounds = GetPlayerBounds();
                                break;
                            }
                        #endregion

                        #region Corner Collision
                        // If the player collides with the diagonal block
                        case TileCollision.ChangeDirectionRight:
                        case TileCollision.ChangeDirectionLeft:
                            {
                                // If the level is moving Up
                                if (mLevel.ScrollDirection == ScrollDirection.Up)
                                {
                                    // If the player is approaching the corner
                                    if (mIsApproachingCorner)
                                    {
                                        // if the player collides with ChangeDirectionRight collision tile
                                        if (collision == TileCollision.ChangeDirectionRight)
                                        {
                                            // Changes the level direction to the right
                                            mLevel.SetScrollDirection(ScrollDirection.Right);
                                        }
                                        // If the player collides with ChangeDirectionLeft collision tile
                                        else if (collision == TileCollision.ChangeDirectionLeft)
                                        {
                                            // Changes the level direction to the left
                                            mLevel.SetScrollDirection(ScrollDirection.Left);
                                        }

                                        // Changes the players contact surface to top
                                        ContactSurface = ContactSurface.Top;
                                    }
                                }
                                // If the level is moving right
                                else if (mLevel.ScrollDirection == ScrollDirection.Right)
                                {
                                    // If the player is approaching the corner
                                    if (mIsApproachingCorner)
                                    {
                                        // if the player collides with ChangeDirectionRight collision tile
                                        if (collision == TileCollision.ChangeDirectionRight)
                                        {
                                            // Changes the level direction to down
                                            mLevel.SetScrollDirection(ScrollDirection.Down);

                                        }
                                        // if the player collides with ChangeDirectionLeft collision tile
                                        else if (collision == TileCollision.ChangeDirectionLeft)
                                        {
                                            // Changes the level direction to up
                                            mLevel.SetScrollDirection(ScrollDirection.Up);
                                        }

                                        // Changes the players contact surface to right
                                        ContactSurface = ContactSurface.Right;
                                    }
                                }
                                // If the level is moving down
                                else if (mLevel.ScrollDirection == ScrollDirection.Down)
                                {
                                    // If the player is approaching the corner
                                    if (mIsApproachingCorner)
                                    {
                                        // if the player collides with ChangeDirectionRight collision tile
                                        if (collision == TileCollision.ChangeDirectionRight)
                                        {
                                            // Changes the level direction to left
                                            mLevel.SetScrollDirection(ScrollDirection.Left);

                                        }
                                        // if the player collides with ChangeDirectionLeft collision tile
                                        else if (collision == TileCollision.ChangeDirectionLeft)
                                        {
                                            // Changes the level direction to right
                                            mLevel.SetScrollDirection(ScrollDirection.Right);
                                        }

                                        // Changes the players contact surface to bottom
                                        ContactSurface = ContactSurface.Bottom;
                                    }
                                }
                                // If the level is moving left
                                else if (mLevel.ScrollDirection == ScrollDirection.Left)
                                {
                                    // If the player is approaching the corner
                                    if (mIsApproachingCorner)
                                    {
                                        // if the player collides with ChangeDirectionRight collision tile
                                        if (collision == TileCollision.ChangeDirectionRight)
                                        {
                                            // Changes the level direction to up
                                            mLevel.SetScrollDirection(ScrollDirection.Up);

                                        }
                                        // if the player collides with ChangeDirectionLeft collision tile
                                        else if (collision == TileCollision.ChangeDirectionLeft)
                                        {
                                            // Changes the level direction to down
                                            mLevel.SetScrollDirection(ScrollDirection.Down);
                                        }

                                        // Changes the players contact surface to left
                                        ContactSurface = ContactSurface.Left;
                                    }
                                }

                                // Set the boolean to false
                                mIsApproachingCorner = false;
                                mLevel.IsCameraAllowedToMove = true;
                                mVelocity = new Vector2(mDefaultVelocity);
                                // After turning, the corner tile is also resolved as solid ground.
                                // That pushes the player out along the new contact surface and
                                // marks it as landed.
                                goto case TileCollision.Impassable;
                            }
                        #endregion

                        #region Bottom Left Red Ramp
                        // If the player collides with a bottom left ramp
                        case TileCollision.BottomLeftRamp:
                            {
                                // Gets the rectangle coordinates from the tile rectangle
                                Rectangle tileBounds = mLevel.GetTileBounds(x, y);

                                // Calculates the intersecting depths between player and tile
                                Vector2 depth = bounds.GetIntersectionDepth(tileBounds);

                                // If the player collides
                                if (depth != Vector2.Zero)
                                {
                                    // If the level direction is left
                                    if (mLevel.ScrollDirection == ScrollDirection.Left)
                                    {
                                        // If the player is not on surface
                                        if (!mIsOnSurface)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        // Otherwise if the player is adjusting 
                                        else if (mIsAdjusting)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        // Otherwise
                                        else
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y / 2;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y / 2;
                                            }
                                        }
                                    }
                                    // Otherwise, if the level direction is down
                                    else if (mLevel.ScrollDirection == ScrollDirection.Down)
                                    {
                                        // If the player is not on surface
                                        if (!mIsOnSurface)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        // Otherwise if the player is adjusting 
                                        else if (mIsAdjusting)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        // Otherwise
                                        else
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X / 2;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X / 2;
                                            }
                                        }
                                    }
                                }

                                // Updates the player's surface booleans
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();

                                // Gets the player players bounds from his position
                                bounds = GetPlayerBounds();
                                break;
                            }
                        #endregion

                        #region Top Left Red Ramp
                        // If the player collides with a top left ramp
                        case TileCollision.TopLeftRamp:
                            {
                                // Gets the rectangle coordinates from the tile rectangle
                                Rectangle tileBounds = mLevel.GetTileBounds(x, y);

                                // Calculates the intersecting depths between player and tile
                                Vector2 depth = bounds.GetIntersectionDepth(tileBounds);

                                // If the player collides
                                if (depth != Vector2.Zero)
                                {
                                    // If the level direction is left
                                    if (mLevel.ScrollDirection == ScrollDirection.Left)
                                    {
                                        // If the player is not on surface
                                        if (!mIsOnSurface)
                                        {
                                            // If the depth is smaller than 0
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        // Otherwise if the player is adjusting 
                                        else if (mIsAdjusting)
                                        {
                                            // If the depth is smaller than 0
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        // Otherwise
                                        else
                                        {
                                            // If the depth is smaller than 0
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y / 2;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y / 2;
                                            }
                                        }
                                    }
                                    // Otherwise, if the level direction is up
                                    else if (mLevel.ScrollDirection == ScrollDirection.Up)
                                    {
                                        // If the player is not on surface
                                        if (!mIsOnSurface)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        // Otherwise if the player is adjusting 
                                        else if (mIsAdjusting)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        // Otherwise
                                        else
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X / 2;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X / 2;
                                            }
                                        }
                                    }
                                }

                                // Updates the player's surface booleans
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();

                                // Gets the player players bounds from his position
                                bounds = GetPlayerBounds();
                                break;
                            }
                        #endregion

                        #region Bottom Right Red Ramp
                        // If the player collides with a bottom right ramp
                        case TileCollision.BottomRightRamp:
                            {
                                // Gets the rectangle coordinates from the tile rectangle
                                Rectangle tileBounds = mLevel.GetTileBounds(x, y);

                                // Calculates the intersecting depths between player and tile
                                Vector2 depth = bounds.GetIntersectionDepth(tileBounds);

                                // If the player collides
                                if (depth != Vector2.Zero)
                                {
                                    // If the level direction is right
                                    if (mLevel.ScrollDirection == ScrollDirection.Right)
                                    {
                                        // If the player is not on surface
                                        if (!mIsOnSurface)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        // Otherwise if the player is adjusting 
                                        else if (mIsAdjusting)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        // Otherwise
                                        else
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y / 2;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y / 2;
                                            }
                                        }
                                    }
                                    // Otherwise, if the level direction is down
                                    else if (mLevel.ScrollDirection == ScrollDirection.Down)
                                    {
                                        // If the player is not on surface
                                        if (!mIsOnSurface)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        // Otherwise if the player is adjusting 
                                        else if (mIsAdjusting)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        // Otherwise
                                        else
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X / 2;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X += depth.X / 2;
                                            }
                                        }
                                    }
                                }

                                // Updates the player's surface booleans
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();

                                // Gets the player players bounds from his position
                                bounds = GetPlayerBounds();
                                break;
                            }
                        #endregion

                        #region Top Right Red Ramp
                        // If the player collides with a top right ramp
                        case TileCollision.TopRightRamp:
                            {
                                // Gets the rectangle coordinates from the tile rectangle
                                Rectangle tileBounds = mLevel.GetTileBounds(x, y);

                                // Calculates the intersecting depths between player and tile
                                Vector2 depth = bounds.GetIntersectionDepth(tileBounds);

                                // If the player collides
                                if (depth != Vector2.Zero)
                                {
                                    // If the level direction is right
                                    if (mLevel.ScrollDirection == ScrollDirection.Right)
                                    {
                                        // If the player is not on surface
                                        if (!mIsOnSurface)
                                        {
                                            // If the depth is smaller than 0
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        // Otherwise if the player is adjusting 
                                        else if (mIsAdjusting)
                                        {
                                            // If the depth is smaller than 0
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        // Otherwise
                                        else
                                        {
                                            // If the depth is smaller than 0
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y / 2;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y / 2;
                                            }
                                        }
                                    }
                                    // Otherwise, if the level direction is up
                                    else if (mLevel.ScrollDirection == ScrollDirection.Up)
                                    {
                                        // If the player is not on surface
                                        if (!mIsOnSurface)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        // Otherwise if the player is adjusting 
                                        else if (mIsAdjusting)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        // Otherwise
                                        else
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X / 2;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X += depth.X / 2;
                                            }
                                        }
                                    }
                                }

                                // Updates the player's surface booleans
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();

                                // Gets the player players bounds from his position
                                bounds = GetPlayerBounds();
                                break;
                            }
                        #endregion

                        #region Speed Boost
                        // If the player collides with the speed boost
                        case TileCollision.SpeedBoost:
                            {
                                BoostSpeed();
                                // The boost is then handled as a platform, so the player is also
                                // pushed out and marked landed. BoostSpeed runs for every boost
                                // tile overlapped on every update, and each call steps the boost
                                // counter.
                                goto case TileCollision.Platform;
                            }
                        #endregion

                        #region Edge
                        // If the player collides with edge
                        case TileCollision.Edge:
                            {
                                // Sets the surface booleans to false
                                mIsOnSurface = false;
                                mIsOnPlatform = false;

                                // If the player is approaching the corner
                                if (mIsApproachingCorner)
                                {
                                    // Does not change the contact surface, so it will turn the corner next time player lands
                                    mIsChangingContactSurface = false;
                                }
                                // Otherwise
                                else
                                {
                                    // Change the surface as normal
                                    mIsChangingContactSurface = true;
                                }

                                mIsAdjusting = false;
                                mAnimatedPlayer.PauseAnimation();
                                mAnimatedPlayer.InvertAnimation();

                                // Gets the player players bounds from his position
                                bounds = GetPlayerBounds();
                                break;
                            }
                        #endregion

                        #region Platform
                        // If the player collides with moving platform
                        case TileCollision.Platform:
                            {
                                // Gets the rectangle coordinates from the tile rectangle
                                Rectangle tileBounds = mLevel.GetTileBounds(x, y);

                                // Calculates the intersecting depths between player and tile
                                Vector2 depth = bounds.GetIntersectionDepth(tileBounds);

                                // If the player collides
                                if (depth != Vector2.Zero)
                                {
                                    // If the player is on surface
                                    if (mIsOnSurface)
                                    {
                                        // If the player's contact surface is left
                                        if (ContactSurface == ContactSurface.Left)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        // Otherwise, if the player's contact surface is right
                                        else if (ContactSurface == ContactSurface.Right)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        // Otherwise, if the player's contact surface is top
                                        else if (ContactSurface == ContactSurface.Top)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                        }
                                        // Otherwise, if the player's contact surface is bottom
                                        else if (ContactSurface == ContactSurface.Bottom)
                                        {
                                            // If the depth is bigger than 0
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            // Otherwise, move the player in vice versa
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                    }
                                    // Otherwise, the player is not on contact surface
                                    else
                                    {
                                        // If the contact surface is left or right
                                        if (ContactSurface == ContactSurface.Left || ContactSurface == ContactSurface.Right)
                                        {
                                            // Follow the platform
                                            mPlayerPosition.X += depth.X;
                                        }
                                        // If the contact surface is top or bottom
                                        else if (ContactSurface == ContactSurface.Top || ContactSurface == ContactSurface.Bottom)
                                        {
                                            // Follow the platform
                                            mPlayerPosition.Y += depth.Y;
                                        }
                                    }
                                }

                                // Updates the player's surface booleans
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();

                                // Gets the player players bounds from his position
                                bounds = GetPlayerBounds();
                                break;
                            }
                        #endregion

                        #region Obstacle
                        // If the player collides with the obstacle
                        case TileCollision.Obstacle:
                            {
                                // If the player is not on the first level
                                if (mLevel.Index != 0)
                                {
                                    // Kill the player
                                    KillPlayer();
                                }

                                break;
                            }
                        #endregion

                        #region Jump
                        // If the player collides with jump
                        case TileCollision.Jump:
                            {
                                // If player is currently on contact surface
                                if (mIsOnSurface == true)
                                {
                                    // Invert contact surface to current level direction
                                    #region Contact Surface Jumping

                                    ChangeContactSurface();

                                    #endregion
                                }

                                break;
                            }
                        #endregion

                        #region Exit
                        // If player collides with exit
                        case TileCollision.Exit:
                            {
                                // Informs the level that exit is reached and ready to move to the next level
                                OnExitReached();
                                break;
                            }
                        #endregion
                    }

                    // If the player is on platform
                    if (mIsOnPlatform)
                    {
                        // If the level direction is up
                        if (mLevel.ScrollDirection == ScrollDirection.Up)
                        {
                            // If the player's contact surface is right
                            if (ContactSurface == ContactSurface.Right)
                            {
                                // If the current tile the player is on is not a corner or a platfrom
                                if (collision != TileCollision.TopRightRamp && collision != TileCollision.Platform)
                                {
                                    // Checks the tile above the player
                                    TileCollision topTile = mLevel.GetTileCollision(x, y - 1);

                                    // If the tile above the player is not a corner or a platfrom
                                    if (topTile != TileCollision.TopRightRamp && topTile != TileCollision.Platform)
                                    {
                                        // Checks the top right tile diagonally from the player
                                        TileCollision topRightTile = mLevel.GetTileCollision(x + 1, y - 1);

                                        // If the the tile top right from the player 
                                        if (topRightTile != TileCollision.TopRightRamp && topRightTile != TileCollision.Platform)
                                        {
                                            // If the the top right from the player is bottom right ramp
                                            if (topRightTile == TileCollision.BottomRightRamp)
                                            {
                                                // Flag is used to adjust the next platform position
                                                mIsAdjusting = true;
                                            }
                                            else
                                            {
                                                // This is cleared explicitly so a value left over
                                                // from an earlier tile in the same pass cannot keep
                                                // the player treated as landed.
                                                mIsAdjusting = false;
                                            }

                                            // Changes the player contact surface to the new surface
                                            mIsChangingContactSurface = true;
                                            // mIsAdjusting was set just above when the diagonal
                                            // tile is the opposite ramp. While it is true,
                                            // ApplyPhysics leaves mIsOnSurface and mIsOnPlatform
                                            // set during the move. The ramp cases then correct by
                                            // the full depth instead of half. Bounds are refreshed
                                            // so the remaining tiles of this pass see the current
                                            // state.
                                            bounds = GetPlayerBounds();
                                        }
                                    }
                                }
                            }
                            // Otherwise if the player's contact surface is left
                            else if (ContactSurface == ContactSurface.Left)
                            {
                                // If the current tile the player is on is not a corner or a platfrom
                                if (collision != TileCollision.TopLeftRamp && collision != TileCollision.Platform)
                                {
                                    // Checks the tile above the player
                                    TileCollision topTile = mLevel.GetTileCollision(x, y - 1);

                                    // If the tile above the player is not a corner or a platfrom
                                    if (topTile != TileCollision.TopLeftRamp && topTile != TileCollision.Platform)
                                    {
                                        // Checks the top left tile diagonally from the player
                                        TileCollision topLeftTile = mLevel.GetTileCollision(x - 1, y - 1);

                                        // If the the tile top left from the player 
                                        if (topLeftTile != TileCollision.TopLeftRamp && topLeftTile != TileCollision.Platform)
                                        {
                                            // If the the top left from the player is bottom left ramp
                                            if (topLeftTile == TileCollision.BottomLeftRamp)
                                            {
                                                // Flag is used to adjust the next platform position
                                                mIsAdjusting = true;
                                            }
                                            else
                                            {
                                                mIsAdjusting = false;
                                            }

                                            // Changes the player contact surface to the new surface
                                            mIsChangingContactSurface = true;
                                            // This mirrors the right-side branch for the left
                                            // contact surface. The diagonal tile is taken one
                                            // column to the left (x - 1), and the matching ramp
                                            // pair is TopLeftRamp and BottomLeftRamp.
                                            bounds = GetPlayerBounds();
                                        }
                                    }
                                }
                            }
                        }
                        // Otherwise if the level direction is right
                        else if (mLevel.ScrollDirection == ScrollDirection.Right)
                        {
                            // If the player's contact surface is top
                            if (ContactSurface == ContactSurface.Top)
                            {
                                // If the current tile the player is on is not a corner or a platfrom
                                if (collision != TileCollision.TopRightRamp && collision != TileCollision.Platform)
                                {
                                    // Checks the tile right to the player
                                    TileCollision rightTile = mLevel.GetTileCollision(x + 1, y);

                                    // If the tile to the right of the player is not a corner or a platfrom
                                    if (rightTile != TileCollision.TopRightRamp && rightTile != TileCollision.Platform)
                                    {
                                        // Checks the top right tile diagonally from the player
                                        TileCollision topRightTile = mLevel.GetTileCollision(x + 1, y - 1);

                                        // If the the tile top right from the player 
                                        if (topRightTile != TileCollision.TopRightRamp && topRightTile != TileCollision.Platform)
                                        {
                                            // If the the top right from the player is top left ramp
                                            if (topRightTile == TileCollision.TopLeftRamp)
                                            {
                                                // Flag is used to adjust the next platform position
                                                mIsAdjusting = true;
                                            }
                                            else
                                            {
                                                mIsAdjusting = false;
                                            }

                                            // Changes the player contact surface to the new surface
                                            mIsChangingContactSurface = true;
                                            // When scrolling right on the top surface, the
                                            // look-ahead is x + 1, and the diagonal is x + 1, y -
                                            // 1. A TopLeftRamp there means the surface continues
                                            // on a slope, so the move is treated as an adjustment.
                                            bounds = GetPlayerBounds();
                                        }
                                    }
                                }
                            }
                            // Otherwise if the player's contact surface is bottom
                            else if (ContactSurface == ContactSurface.Bottom)
                            {
                                // If the current tile the player is on is not a corner or a platfrom
                                if (collision != TileCollision.BottomRightRamp && collision != TileCollision.Platform)
                                {
                                    // Checks the tile right to the player
                                    TileCollision rightTile = mLevel.GetTileCollision(x + 1, y);

                                    // If the tile to the right of the player is not a corner or a platfrom
                                    if (rightTile != TileCollision.BottomRightRamp && rightTile != TileCollision.Platform)
                                    {
                                        // Checks the bottom right tile diagonally from the player
                                        TileCollision bottomRightTile = mLevel.GetTileCollision(x + 1, y + 1);

                                        // If the the tile bottom right from the player 
                                        if (bottomRightTile != TileCollision.BottomRightRamp && bottomRightTile != TileCollision.Platform)
                                        {
                                            // If the the bottom right from the player is bottom left ramp
                                            if (bottomRightTile == TileCollision.BottomLeftRamp)
                                            {
                                                // Flag is used to adjust the next platform position
                                                mIsAdjusting = true;
                                            }
                                            else
                                            {
                                                mIsAdjusting = false;
                                            }

                                            // Changes the player contact surface to the new surface
                                            mIsChangingContactSurface = true;
                                            // For the bottom surface the diagonal is x + 1, y + 1,
                                            // and a BottomLeftRamp there marks the adjustment
                                            // case.
                                            bounds = GetPlayerBounds();
                                        }
                                    }
                                }
                            }
                        }
                        // Otherwise if the level direction is down
                        else if (mLevel.ScrollDirection == ScrollDirection.Down)
                        {
                            // If the player's contact surface is right
                            if (ContactSurface == ContactSurface.Right)
                            {
                                // If the current tile the player is on is not a corner or a platfrom
                                if (collision != TileCollision.BottomRightRamp && collision != TileCollision.Platform)
                                {
                                    // Checks the tile bottom to the player
                                    TileCollision bottomTile = mLevel.GetTileCollision(x, y + 1);

                                    // If the tile below the player is not a corner or a platfrom
                                    if (bottomTile != TileCollision.BottomRightRamp && bottomTile != TileCollision.Platform)
                                    {
                                        // Checks the bottom right tile diagonally from the player
                                        TileCollision bottomRightTile = mLevel.GetTileCollision(x + 1, y + 1);

                                        // If the the tile bottom right from the player 
                                        if (bottomRightTile != TileCollision.BottomRightRamp && bottomRightTile != TileCollision.Platform)
                                        {
                                            // If the the bottom right from the player is top right ramp
                                            if (bottomRightTile == TileCollision.TopRightRamp)
                                            {
                                                // Flag is used to adjust the next platform position
                                                mIsAdjusting = true;
                                            }
                                            else
                                            {
                                                mIsAdjusting = false;
                                            }

                                            // Changes the player contact surface to the new surface
                                            mIsChangingContactSurface = true;
                                            // When scrolling down, the look-ahead is the tile
                                            // below (y + 1). A TopRightRamp on the diagonal marks
                                            // the adjustment case for the right surface.
                                            bounds = GetPlayerBounds();
                                        }
                                    }
                                }
                            }
                            // Otherwise if the player's contact surface is left
                            else if (ContactSurface == ContactSurface.Left)
                            {
                                // If the current tile the player is on is not a corner or a platfrom
                                if (collision != TileCollision.BottomLeftRamp && collision != TileCollision.Platform)
                                {
                                    // Checks the tile bottom to the player
                                    TileCollision bottomTile = mLevel.GetTileCollision(x, y + 1);

                                    // If the tile below the player is not a corner or a platfrom
                                    if (bottomTile != TileCollision.BottomLeftRamp && bottomTile != TileCollision.Platform)
                                    {
                                        // Checks the bottom left tile diagonally from the player
                                        TileCollision bottomLeftTile = mLevel.GetTileCollision(x - 1, y + 1);

                                        // If the the tile bottom left from the player 
                                        if (bottomLeftTile != TileCollision.BottomLeftRamp && bottomLeftTile != TileCollision.Platform)
                                        {
                                            // If the the bottom left from the player is top left ramp
                                            if (bottomLeftTile == TileCollision.TopLeftRamp)
                                            {
                                                // Flag is used to adjust the next platform position
                                                mIsAdjusting = true;
                                            }
                                            else
                                            {
                                                mIsAdjusting = false;
                                            }

                                            // Changes the player contact surface to the new surface
                                            mIsChangingContactSurface = true;
                                            // For the left surface when scrolling down, the
                                            // diagonal is x - 1, y + 1, and a TopLeftRamp there
                                            // marks the adjustment case.
                                            bounds = GetPlayerBounds();
                                        }
                                    }
                                }
                            }
                        }
                        // Otherwise if the level direction is left
                        else if (mLevel.ScrollDirection == ScrollDirection.Left)
                        {
                            // If the player's contact surface is top
                            if (ContactSurface == ContactSurface.Top)
                            {
                                // If the current tile the player is on is not a corner or a platfrom
                                if (collision != TileCollision.TopLeftRamp && collision != TileCollision.Platform)
                                {
                                    // Checks the tile left to the player
                                    TileCollision leftTile = mLevel.GetTileCollision(x - 1, y);

                                    // If the tile to the left of the player is not a corner or a platfrom
                                    if (leftTile != TileCollision.TopLeftRamp && leftTile != TileCollision.Platform)
                                    {
                                        // Checks the tile top left diagonally from the player
                                        TileCollision topLeftTile = mLevel.GetTileCollision(x - 1, y - 1);

                                        // If the the tile top left from the player 
                                        if (topLeftTile != TileCollision.TopLeftRamp && topLeftTile != TileCollision.Platform)
                                        {
                                            // If the the top left from the player is top right ramp
                                            if (topLeftTile == TileCollision.TopRightRamp)
                                            {
                                                // Flag is used to adjust the next platform position
                                                mIsAdjusting = true;
                                            }
                                            else
                                            {
                                                mIsAdjusting = false;
                                            }

                                            // Changes the player contact surface to the new surface
                                            mIsChangingContactSurface = true;
                                            // When scrolling left, the look-ahead is x - 1, and
                                            // the diagonal is x - 1, y - 1 for the top surface. A
                                            // TopRightRamp there marks the adjustment case.
                                            bounds = GetPlayerBounds();
                                        }
                                    }
                                }
                            }
                            // Otherwise if the player's contact surface is bottom
                            else if (ContactSurface == ContactSurface.Bottom)
                            {
                                // If the current tile the player is on is not a corner or a platfrom
                                if (collision != TileCollision.BottomLeftRamp && collision != TileCollision.Platform)
                                {
                                    // Checks the tile left to the player
                                    TileCollision leftTile = mLevel.GetTileCollision(x - 1, y);

                                    // If the tile to the left of the player is not a corner or a platfrom
                                    if (leftTile != TileCollision.BottomLeftRamp && leftTile != TileCollision.Platform)
                                    {
                                        // Checks the tile bottom left diagonally from the player
                                        TileCollision bottomLeftTile = mLevel.GetTileCollision(x - 1, y + 1);

                                        // If the the tile bottom left from the player 
                                        if (bottomLeftTile != TileCollision.BottomLeftRamp && bottomLeftTile != TileCollision.Platform)
                                        {
                                            // If the the bottom left from the player is bottom right ramp
                                            if (bottomLeftTile == TileCollision.BottomRightRamp)
                                            {
                                                // Flag is used to adjust the next platform position
                                                mIsAdjusting = true;
                                            }
                                            else
                                            {
                                                mIsAdjusting = false;
                                            }

                                            // Changes the player contact surface to the new surface
                                            mIsChangingContactSurface = true;
                                            // For the bottom surface when scrolling left, the
                                            // diagonal is x - 1, y + 1, and a BottomRightRamp
                                            // there marks the adjustment case.
                                            bounds = GetPlayerBounds();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Gets the player bounds
        public Rectangle GetPlayerBounds()
        {
            // Gets the player position from his position and his camera position
            Vector2 playerPosition = mPlayerPosition + mCameraPosition;

            // Gets the bounding box of the player
            return new Rectangle((int)playerPosition.X, (int)playerPosition.Y, (int)mPlayerSize.X, (int)mPlayerSize.Y);
        }
        #endregion

        #region Collision Handling Method Events

        // Kills the player. This is caused when player hits obstacle
        private void KillPlayer()
        {
            // The guard means repeated obstacle hits in later frames do not restart the death
            // animation or its sound.
            if (mIsAlive)
            {
                // Other sounds are stopped before the death sound starts, so that sound is not cut
                // off by the stop.
                AudioManager.StopSounds();
                // Plays the player's death animation
                mAnimatedPlayer.PlayAnimation(mDeathAnimation);
                AudioManager.PlaySound("player_death");

                AudioManager.StopSong();

                // Sets the player's status to not alive
                mIsAlive = false;
            }
        }

        // Checks when player Reaches the exit
        // If the player reaches the exit, he wont die anymore when hitting an obstacle
        private void OnExitReached()
        {
            // Sets the player's exit boolean to true
            mExitReached = true;
        }

        // Boosts the speed of the player
        private void BoostSpeed()
        {
            AudioManager.PlaySound("speed_boost");
            // Checks which speed boost it is
            if (mBoostCounter == 0)
            {
                // Sets the speed boost multiplyers
                mScrollMultiplier = 1.09f;
                // Rounding after each multiply can stall growth. For example, a scroll speed of 10
                // becomes round(10.9) = 11, then round(11.66) = 12, then round(12.36) = 12.
                // Movement speed 13 goes 14, 15, 15 in the same way.
                mLevel.ScrollSpeed = (float)Math.Round(mLevel.ScrollSpeed * 1.09f);
                // The background speed grows by exactly 1 per boost, whatever the tier.
                mLevel.BackgroundSpeed += 1;
                mMovementSpeed = (float)Math.Round(mMovementSpeed * 1.09f);
                mBoostMultiplier += 0.05f;

                // Increase boost counter
                mBoostCounter++;
            }
            else if (mBoostCounter == 1)
            {
                // Sets the speed boost multiplyers to lower values
                mScrollMultiplier *= 1.06f;
                mLevel.ScrollSpeed = (float)Math.Round(mLevel.ScrollSpeed * 1.06f);
                mLevel.BackgroundSpeed += 1;
                mMovementSpeed = (float)Math.Round(mMovementSpeed * 1.06f);
                mBoostMultiplier += 0.04f;

                // Increase boost counter
                mBoostCounter++;
            }
            // If 2 speed boosts already been used
            else
            {
                // Sets the speed boost multiplyers to lower values than usual
                mScrollMultiplier *= 1.03f;
                mLevel.ScrollSpeed = (float)Math.Round(mLevel.ScrollSpeed * 1.03f);
                mLevel.BackgroundSpeed += 1;
                mMovementSpeed = (float)Math.Round(mMovementSpeed * 1.03f);
                mBoostMultiplier += 0.03f;

                // Increase boost counter
                mBoostCounter++;
            }
        }

        // Resets the players speed to default
        private void ResetSpeed()
        {
            // This reads the level's own defaults, so the level must already have them set when a
            // player is constructed or reset.
            mLevel.ScrollSpeed = mLevel.DefaultScrollSpeed;
            mLevel.BackgroundSpeed = mLevel.DefaultBackgroundSpeed;
            mMovementSpeed = mDefaultMovementSpeed;
            // 0.95 is the starting corner multiplier, so corners are taken slightly slower than
            // the current velocity until boosts raise it.
            mBoostMultiplier = 0.95f;
            mBoostCounter = 0;
        }
        #endregion
    }
}
