/*
 * Models the player of a scrolling tile level as a box that clings to one side, its
 * ContactSurface, flips to the opposite side on a tap, and is pushed out of overlapping tiles
 * according to each tile's collision type. The owner calls Update once per frame. Update first
 * applies a flip that was deferred while the player was in the air, then refreshes the cached
 * camera position, runs ApplyPhysics, and finally runs MovePlayer's slow drift toward a fixed
 * fraction of the viewport. ApplyPhysics grows the velocity, moves the player toward the contact
 * surface or along a corner, and ends with HandleCollisions. HandleInput requests flips and Draw
 * renders the current animation frame at the player's level position. Collisions also write back
 * into the Level: corner tiles change its scroll direction and let its camera move, speed-boost
 * tiles raise its scroll and background speeds, and Reset restores them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vision_Android;

namespace Vision_Android_Lite
{
    /// <summary>
    /// Three flags drive the player's state. mIsOnSurface means the player rests on something and
    /// may flip at once. mIsChangingContactSurface makes ApplyPhysics keep moving the player toward
    /// ContactSurface. mIsAdjusting lets that movement happen while mIsOnSurface stays true. A flip
    /// sets the second flag, each landing case in HandleCollisions clears it and sets the first,
    /// and the platform look-ahead can set it again to carry the player off the end of a platform.
    /// </summary>
    internal class Player
    {
        /// <summary>
        /// Equals the inset per side used for mPlayerSize in LoadContent, which takes 4 pixels off
        /// each tile dimension, 2 from each side.
        /// </summary>
        public const int mPlayerBorder = 2;
        private Level mLevel;
        /// <summary>
        /// A per-frame copy of the level camera, refreshed in Reset and at the start of each
        /// Update. GetPlayerBounds and Draw add it to mPlayerPosition, so a camera move made during
        /// a frame is seen only from the next Update.
        /// </summary>
        private Vector2 mCameraPosition;
        /// <summary>
        /// Camera-relative position of the player's top-left corner. MovePlayer compares it with
        /// viewport fractions in this space, while collisions and drawing add mCameraPosition to
        /// get level coordinates.
        /// </summary>
        private Vector2 mPlayerPosition;
        /// <summary>
        /// Plays either mMovementAnimation or mDeathAnimation. It is paused and inverted when the
        /// player leaves a surface and resumed by each landing case in HandleCollisions.
        /// </summary>
        private AnimationManager mAnimatedPlayer;
        /// <summary>
        /// Width and height of the collision box in pixels; GetPlayerBounds casts both to int.
        /// </summary>
        public Vector2 mPlayerSize;
        private Animation mMovementAnimation;
        private Animation mDeathAnimation;
        /// <summary>
        /// Set from outside through IsApproachingCorner. While true, ApplyPhysics advances the
        /// player along the scroll direction, and an Edge tile does not start a surface change. A
        /// ChangeDirection tile clears it.
        /// </summary>
        private bool mIsApproachingCorner;
        private bool mIsAlive;
        private bool mExitReached;
        /// <summary>
        /// Gates immediate flips in HandleInput and on Jump tiles. The landing cases set it, and
        /// ApplyPhysics clears it while a flip is under way unless mIsAdjusting is set.
        /// </summary>
        private bool mIsOnSurface;
        /// <summary>
        /// While true, ApplyPhysics moves the player toward ContactSurface each frame until a
        /// landing case in HandleCollisions clears it.
        /// </summary>
        private bool mIsChangingContactSurface;

        /// <summary>
        /// Per-axis speed in pixels per second. Both components start at mDefaultVelocity, grow by
        /// mAcceleration each frame up to mMaximumSpeed, and fall back to the default on any axis
        /// where the position did not change.
        /// </summary>
        private Vector2 mVelocity;
        private float mAcceleration;
        private float mMaximumSpeed;
        /// <summary>
        /// Speed in pixels per second of MovePlayer's drift. BoostSpeed raises it and ResetSpeed
        /// restores mDefaultMovementSpeed.
        /// </summary>
        private float mMovementSpeed;
        private float mDefaultVelocity;
        private float mDefaultMovementSpeed;
        /// <summary>
        /// Scales the corner-approach step in ApplyPhysics. ResetSpeed sets it to 0.95, and
        /// successive boosts add 0.05, 0.04 and then 0.03 each time.
        /// </summary>
        private float mBoostMultiplier;
        /// <summary>
        /// Running product of the boost factors, exposed through ScrollMultiplier. It is 1 after
        /// Reset, 1.09 after one boost and 1.1554 after two.
        /// </summary>
        private float mScrollMultiplier;
        /// <summary>
        /// Set by Platform, SpeedBoost and ramp tiles, and cleared by Impassable, ChangeDirection
        /// and Edge tiles and by leaving a surface. While it is true, the block after the switch in
        /// HandleCollisions looks ahead for the end of the platform.
        /// </summary>
        public Boolean mIsOnPlatform;
        /// <summary>
        /// When true, a surface change moves the player without clearing mIsOnSurface, and ramp
        /// tiles apply their full overlap depth instead of half of it.
        /// </summary>
        private Boolean mIsAdjusting;

        /// <summary>
        /// Kept from the constructor. Reset itself uses only the surface passed to it.
        /// </summary>
        private ContactSurface mStartingContactSurface;
        /// <summary>
        /// Records a flip requested while airborne. Update performs it on the first frame the
        /// player is on a surface again, so several taps in the air produce a single flip.
        /// </summary>
        private bool mChangeWhenLand;
        /// <summary>
        /// Number of boosts since the last ResetSpeed. BoostSpeed uses it to pick the factor: first
        /// boost, second boost, or any later one.
        /// </summary>
        private int mBoostCounter;

        public Level Level { get { return mLevel; } }
        /// <summary>
        /// The setter writes the camera-relative position directly, with no collision check until
        /// the next Update.
        /// </summary>
        public Vector2 Position { get { return mPlayerPosition; } set { mPlayerPosition = value; } }
        public bool IsApproachingCorner { get { return mIsApproachingCorner; } set { mIsApproachingCorner = value; } }
        public bool IsAlive { get { return mIsAlive; } }
        public bool ExitReached { get { return mExitReached; } }
        /// <summary>
        /// The side the player clings to. ChangeContactSurface flips it and ChangeDirection tiles
        /// set it. ApplyPhysics moves toward this side during a change, and the collision cases
        /// push away from it.
        /// </summary>
        public ContactSurface ContactSurface { get; set; }
        public bool IsOnSurface { get { return mIsOnSurface; } }
        /// <summary>
        /// The setter replaces both components. ApplyPhysics will still clamp them to
        /// ±mMaximumSpeed and reset any axis that does not move.
        /// </summary>
        public Vector2 Velocity { get { return mVelocity; } set { mVelocity = value; } }
        public float ScrollMultiplier { get { return mScrollMultiplier; } }

        /// <summary>
        /// The order matters. LoadContent must run before Reset, because Reset plays
        /// mMovementAnimation. SetSpeedValues must also run before Reset, because Reset copies
        /// mDefaultVelocity and ResetSpeed restores mDefaultMovementSpeed. The level must already
        /// provide Camera and ContentManager.
        /// </summary>
        public Player(Level level, Vector2 startPosition, ContactSurface startingContactSurface)
        {
            mLevel = level;
            LoadContent();
            SetSpeedValues();
            mStartingContactSurface = startingContactSurface;
            Reset(startPosition, mStartingContactSurface);
        }

        // Sets all the speeds for the player
        private void SetSpeedValues()
        {
            // Each speed is scaled by the horizontal resolution factor, including those used on
            // the vertical axis. With a factor of 1.5 the values are acceleration 1980, maximum
            // 1590, drift 19.5 and default velocity 750.
            mAcceleration = 1320f * DisplayUtils.HorizontalResolutionDifferential;
            mMaximumSpeed = 1060f * DisplayUtils.HorizontalResolutionDifferential;
            mMovementSpeed = 13f * DisplayUtils.HorizontalResolutionDifferential;
            mDefaultVelocity = 500f * DisplayUtils.HorizontalResolutionDifferential;
            // Keeps the unboosted drift speed so ResetSpeed can undo every boost.
            mDefaultMovementSpeed = mMovementSpeed;
        }

        // Resets the player's speeds and the velocity along the level's scroll direction (used to smooth the transitions when we change sides)
        public void ChangeScrollDirection()
        {
            // Both branches set the same speeds and differ only in which velocity component
            // returns to the default. mMovementSpeed goes back to its unboosted value, while
            // mBoostCounter, mBoostMultiplier and the level's scroll speed keep theirs.
            if (Level.ScrollDirection == ScrollDirection.Left || Level.ScrollDirection == ScrollDirection.Right)
            {

                mAcceleration = 1320f * DisplayUtils.HorizontalResolutionDifferential;
                mMaximumSpeed = 1060f * DisplayUtils.HorizontalResolutionDifferential;
                mMovementSpeed = 13f * DisplayUtils.HorizontalResolutionDifferential;
                 // Only the X component is reset for horizontal scrolling. Y keeps whatever it had
                 // built up during the turn.
                 mVelocity.X = 500f * DisplayUtils.HorizontalResolutionDifferential;

            }
            else
            {

                mAcceleration = 1320f * DisplayUtils.HorizontalResolutionDifferential;
                mMaximumSpeed = 1060f * DisplayUtils.HorizontalResolutionDifferential;
                mMovementSpeed = 13f * DisplayUtils.HorizontalResolutionDifferential;
                 // Only the Y component is reset for vertical scrolling. X keeps its current
                 // value.
                 mVelocity.Y = 500f * DisplayUtils.HorizontalResolutionDifferential;
            }
        }

        // Resets all the player variables (used when we create a new level or restart one)
        public void Reset(Vector2 startPosition, ContactSurface startingContactSurface)
        {
            mPlayerPosition = startPosition;
            // Read here so that GetPlayerBounds gives level coordinates even before the first
            // Update.
            mCameraPosition = mLevel.Camera.Position;
            mIsAlive = true;
            ContactSurface = startingContactSurface;
            mIsOnSurface = true;
            mIsOnPlatform = false;
            mIsChangingContactSurface = false;
            mIsApproachingCorner = false;
            mIsAdjusting = false;
            mExitReached = false;

            // Switches away from the death animation after a restart, unpauses it, and clears any
            // inversion left by a flip in progress.
            mAnimatedPlayer.PlayAnimation(mMovementAnimation);
            mAnimatedPlayer.ResumeAnimation();
            mAnimatedPlayer.IsInverted = false;

            // Both axes start at the default speed, so the first flip and the first corner step
            // begin from the same value.
            mVelocity = new Vector2(mDefaultVelocity);
            mChangeWhenLand = false;
            mScrollMultiplier = 1f;
            // ResetSpeed also writes the level's ScrollSpeed and BackgroundSpeed, so resetting the
            // player resets those level values too. mScrollMultiplier is set separately on the
            // line above because ResetSpeed does not touch it.
            ResetSpeed();
        }

        // Loads all the player textures
        public void LoadContent()
        {
            mMovementAnimation = new Animation(mLevel.ContentManager.Load<Texture2D>("Sprites/Player/player_moving"), 0.009f, true);
            mDeathAnimation = new Animation(mLevel.ContentManager.Load<Texture2D>("Sprites/Player/player_death"), 0.04f, false);
            // The box is 4 pixels smaller than a tile on each axis. With 40-pixel tiles it would
            // be 36 by 36, which leaves room to pass through a one-tile gap.
            mPlayerSize = new Vector2(Tile.Width - 4, Tile.Height - 4);
        }

        // Draws the player
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Adds the camera to get the level position. The sprite box is a full tile in size,
            // larger than the collision box, and Convert.ToInt32 rounds to the nearest integer
            // while GetPlayerBounds truncates, so the two boxes can differ by a pixel.
            var playerPosition = mPlayerPosition + mCameraPosition;
            var spriteBox = new Rectangle(Convert.ToInt32(playerPosition.X), Convert.ToInt32(playerPosition.Y), Tile.Width, Tile.Height);
            mAnimatedPlayer.Draw(gameTime, spriteBatch, playerPosition, spriteBox);
        }

        // Updates the player
        public void Update(GameTime gameTime)
        {
            // A deferred flip runs before physics, so the movement toward the new side starts in
            // this same frame.
            if(mIsOnSurface)
            {
                if (mChangeWhenLand)
                {
                    ChangeContactSurface();
                    mChangeWhenLand = false;
                }
            }

            // Refreshed before physics so that every bounds computation in HandleCollisions uses
            // this frame's camera.
            mCameraPosition = mLevel.Camera.Position;
            ApplyPhysics(gameTime);
            // The drift runs after collisions and is not checked against tiles until the next
            // frame's HandleCollisions.
            MovePlayer(gameTime);
        }

        // Handles the player input (changes the contact surface, or if the character is in the air makes him change the surface when he lands)
        public void HandleInput()
        {
            // On a surface the flip happens at once. In the air it is only remembered, and Update
            // performs it on landing.
            if(mIsOnSurface)
            {
                ChangeContactSurface();
            }
            else
            {
                mChangeWhenLand = true;
            }
         }

        // Changes the player's contact surface
        private void ChangeContactSurface()
        {
            // Switch to the opposite side
            if(ContactSurface == ContactSurface.Top)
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
            // A ContactSurface value outside the four sides above is left unchanged, but these
            // flags are still set. Clearing mIsAdjusting makes ApplyPhysics set mIsOnSurface to
            // false, so further taps are deferred until the player lands.
            mIsChangingContactSurface = true;
            mIsAdjusting = false;

            // The animation stays paused while the player crosses; each landing case in
            // HandleCollisions resumes it.
            mAnimatedPlayer.PauseAnimation();
            mAnimatedPlayer.InvertAnimation();

            // Each flip starts from the default speed. With a factor of 1 that is 500 pixels per
            // second, before this frame's acceleration is added.
            mVelocity = new Vector2(mDefaultVelocity);
        }

        // Applies player physics (increases/decreases speeds)
        private void ApplyPhysics(GameTime gameTime)
        {
            // Frame time in seconds; each velocity and distance below is scaled by it.
            var timeElapsed = (float) gameTime.ElapsedGameTime.TotalSeconds;
            var previousPosition = mPlayerPosition;

            // Both axes accelerate every frame whatever the movement. At 60 frames per second,
            // 1320 × 0.0167 adds about 22 per frame, so a speed starting at 500 reaches the 1060
            // cap after about 26 frames.
            mVelocity.X = MathHelper.Clamp(mVelocity.X + mAcceleration * timeElapsed, -mMaximumSpeed, mMaximumSpeed);
            mVelocity.Y = MathHelper.Clamp(mVelocity.Y + mAcceleration * timeElapsed, -mMaximumSpeed, mMaximumSpeed);

            // Moves toward the side named by ContactSurface, rounded to whole pixels. At 522
            // pixels per second and a frame of 0.0167 seconds the step is 8.7, which rounds to 9.
            // Math.Round rounds halves to even, so a step of 0.5 or less becomes 0.
            if(mIsChangingContactSurface)
            {
                if (ContactSurface == ContactSurface.Left)
                    mPlayerPosition.X -= (float)Math.Round(mVelocity.X * timeElapsed);
                else if (ContactSurface == ContactSurface.Right)
                    mPlayerPosition.X += (float)Math.Round(mVelocity.X * timeElapsed);
                else if (ContactSurface == ContactSurface.Top)
                    mPlayerPosition.Y -= (float)Math.Round(mVelocity.Y * timeElapsed);
                else if (ContactSurface == ContactSurface.Bottom)
                    mPlayerPosition.Y += (float)Math.Round(mVelocity.Y * timeElapsed);
                // While adjusting, the player moves but is still counted as on a surface, so
                // HandleInput flips at once instead of deferring.
                if (!mIsAdjusting)
                {
                    mIsOnSurface = false;
                    mIsOnPlatform = false;
                }
            }
            // The corner step follows the level's scroll direction and is scaled by
            // mBoostMultiplier. Unboosted, 500 × 0.0167 × 0.95 gives 7.9, which rounds to 8
            // pixels.
            if (mIsApproachingCorner)
            {
                if (Level.ScrollDirection == ScrollDirection.Up)
                {
                    mPlayerPosition.Y -= (float)Math.Round(mVelocity.Y * timeElapsed * mBoostMultiplier);
                }
                else if (Level.ScrollDirection == ScrollDirection.Right)
                {
                    mPlayerPosition.X += (float)Math.Round(mVelocity.X * timeElapsed * mBoostMultiplier);
                }
                else if (Level.ScrollDirection == ScrollDirection.Down)
                {
                    mPlayerPosition.Y += (float)Math.Round(mVelocity.Y * timeElapsed * mBoostMultiplier);
                }
                else if (Level.ScrollDirection == ScrollDirection.Left)
                {
                    mPlayerPosition.X -= (float)Math.Round(mVelocity.X * timeElapsed * mBoostMultiplier);
                }
            }

            // Collisions run after both kinds of movement and before the velocity check below, so
            // a push-back counts toward deciding whether an axis moved.
            HandleCollisions();

            // An axis whose position ends where it began drops back to the default speed. Speed
            // therefore keeps building only along an axis that actually moved this frame, and a
            // push that exactly cancels the step also resets it.
            if(mPlayerPosition.X == previousPosition.X)
            {
                mVelocity.X = mDefaultVelocity;
            }
            if (mPlayerPosition.Y == previousPosition.Y)
            {
                mVelocity.Y = mDefaultVelocity;
            }
        }

        // Moves the player with the scrolling level
        private void MovePlayer(GameTime gameTime)
        {
            // Drifts the player toward a line at 1/3.5 of the viewport from the edge the level
            // scrolls toward. The drift stops once the line is reached and never moves the player
            // back.
            var timeElapsed = (float) gameTime.ElapsedGameTime.TotalSeconds;

            // With an 800 by 480 viewport, the lines are Y = 342.86 for Up, X = 228.57 for Right,
            // Y = 137.14 for Down and X = 571.43 for Left. The drift can pass a line by at most
            // one frame's step.
            if(Level.ScrollDirection == ScrollDirection.Up && mPlayerPosition.Y > (Level.mViewport.Height - (Level.mViewport.Height / 3.5f)))
            {
                mPlayerPosition.Y -= timeElapsed * mMovementSpeed;
            }
            else if(Level.ScrollDirection == ScrollDirection.Right && mPlayerPosition.X < (Level.mViewport.Width / 3.5f))
            {
                mPlayerPosition.X += timeElapsed * mMovementSpeed;
            }
            else if(Level.ScrollDirection == ScrollDirection.Down && mPlayerPosition.Y < (Level.mViewport.Height / 3.5f))
            {
                mPlayerPosition.Y += timeElapsed * mMovementSpeed;
            }
            else if(Level.ScrollDirection == ScrollDirection.Left && mPlayerPosition.X > (Level.mViewport.Width - (Level.mViewport.Width / 3.5f)))
            {
                mPlayerPosition.X -= timeElapsed * mMovementSpeed;
            }
            
        }

        // Handles player collisions
        private void HandleCollisions()
        {
            // Get the player's bounding rectangle and find neighboring tiles
            var bounds = GetPlayerBounds();
            // Integer division gives the row that holds the top edge. With 40-pixel tiles and Top
            // = 30 this is row 0.
            var topTileIndex = bounds.Top / Tile.Height;
            // Bottom is the first pixel below the box, so the ceiling minus one gives the last row
            // it covers. Bottom = 66 gives row 1, while Bottom = 80 gives row 1 and not row 2.
            var bottomTileIndex = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;
            var leftTileIndex = bounds.Left / Tile.Width;
            // Same rule as the rows. The loops cover every tile the box overlaps, which is two
            // columns when the box straddles a tile boundary.
            var rightTileIndex = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;

            // Check each tile position for collision.
            for (var y = topTileIndex; y <= bottomTileIndex; ++y)
            {
                for (var x = leftTileIndex; x <= rightTileIndex; ++x)
                {
                    // The switch handles each collision type once for each overlapped tile. The
                    // tile ranges are fixed above, even though bounds is recomputed after each
                    // push.
                    var collision = mLevel.GetTileCollision(x, y);
                    switch (collision)
                    {
                        // Pushes the player out by the overlap's absolute size, away from the
                        // contact side. Left moves it toward +X, Right toward −X, Top toward +Y
                        // and Bottom toward −Y, whatever the sign of depth.
                        case TileCollision.Impassable:
                            {
                                    var tileBounds = mLevel.GetTileBounds(x, y);
                                    var depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                                    if (depth != Vector2.Zero)
                                    {
                                        if (ContactSurface == ContactSurface.Left)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        else if (ContactSurface == ContactSurface.Right)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        else if (ContactSurface == ContactSurface.Top)
                                        {
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                        }
                                        else if (ContactSurface == ContactSurface.Bottom)
                                        {
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                    }
                                    // These flags are set even when depth is zero. Recomputing
                                    // bounds lets later tiles in the same loop see the pushed
                                    // position.
                                    mIsOnSurface = true;
                                    mIsChangingContactSurface = false;
                                    mIsOnPlatform = false;
                                    mIsAdjusting = false;
                                    mAnimatedPlayer.ResumeAnimation();
                                    bounds = GetPlayerBounds();
                            
                                break;
                            }
                            
                        // At a corner, a Right tile turns the scroll direction one step clockwise
                        // (Up, Right, Down, Left, back to Up) and a Left tile turns it one step
                        // counterclockwise. For example, scrolling Right with a Left tile turns
                        // the level Up.
                        case TileCollision.ChangeDirectionRight:
                        case TileCollision.ChangeDirectionLeft:
                            {
                                if (Level.ScrollDirection == ScrollDirection.Up)
                                {
                                    if (mIsApproachingCorner)
                                    {
                                        if (collision == TileCollision.ChangeDirectionRight)
                                        {
                                            mLevel.SetScrollDirection(ScrollDirection.Right);
                                        }
                                        else if (collision == TileCollision.ChangeDirectionLeft)
                                        {
                                            mLevel.SetScrollDirection(ScrollDirection.Left);
                                        }
                                        // The new contact side matches the old scroll direction:
                                        // Up gives Top, Right gives Right, Down gives Bottom and
                                        // Left gives Left.
                                        ContactSurface = ContactSurface.Top;
                                    }
                                }
                                else if (Level.ScrollDirection == ScrollDirection.Right)
                                {
                                    if (mIsApproachingCorner)
                                    {
                                        if (collision == TileCollision.ChangeDirectionRight)
                                        {
                                            mLevel.SetScrollDirection(ScrollDirection.Down);
                                        }
                                        else if (collision == TileCollision.ChangeDirectionLeft)
                                        {
                                            mLevel.SetScrollDirection(ScrollDirection.Up);
                                        }
                                        ContactSurface = ContactSurface.Right;
                                    }
                                }
                                else if (Level.ScrollDirection == ScrollDirection.Down)
                                {
                                    if (mIsApproachingCorner)
                                    {
                                        if (collision == TileCollision.ChangeDirectionRight)
                                        {
                                            mLevel.SetScrollDirection(ScrollDirection.Left);
                                        }
                                        else if (collision == TileCollision.ChangeDirectionLeft)
                                        {
                                            mLevel.SetScrollDirection(ScrollDirection.Right);
                                        }
                                        ContactSurface = ContactSurface.Bottom;
                                    }
                                }
                                else if (Level.ScrollDirection == ScrollDirection.Left)
                                {
                                    if (mIsApproachingCorner)
                                    {
                                        if (collision == TileCollision.ChangeDirectionRight)
                                        {
                                            mLevel.SetScrollDirection(ScrollDirection.Up);
                                        }
                                        else if (collision == TileCollision.ChangeDirectionLeft)
                                        {
                                            mLevel.SetScrollDirection(ScrollDirection.Down);
                                        }
                                        ContactSurface = ContactSurface.Left;
                                    }
                                }
                                // These lines run whether or not a corner approach was in
                                // progress. Touching such a tile always clears the approach, lets
                                // the camera move and resets both velocity components.
                                mIsApproachingCorner = false;
                                mLevel.IsCameraAllowedToMove = true;
                                mVelocity = new Vector2(mDefaultVelocity);

                                // The push uses ContactSurface as it stands now, which may be the
                                // side the corner code has just assigned.
                                var tileBounds = mLevel.GetTileBounds(x, y);
                                var depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                                if (depth != Vector2.Zero)
                                {
                                    if (ContactSurface == ContactSurface.Left)
                                    {
                                        if (depth.X > 0)
                                        {
                                            mPlayerPosition.X += depth.X;
                                        }
                                        else
                                        {
                                            mPlayerPosition.X -= depth.X;
                                        }
                                    }
                                    else if (ContactSurface == ContactSurface.Right)
                                    {
                                        if (depth.X > 0)
                                        {
                                            mPlayerPosition.X -= depth.X;
                                        }
                                        else
                                        {
                                            mPlayerPosition.X += depth.X;
                                        }
                                    }
                                    else if (ContactSurface == ContactSurface.Top)
                                    {
                                        if (depth.Y > 0)
                                        {
                                            mPlayerPosition.Y += depth.Y;
                                        }
                                        else
                                        {
                                            mPlayerPosition.Y -= depth.Y;
                                        }
                                    }
                                    else if (ContactSurface == ContactSurface.Bottom)
                                    {
                                        if (depth.Y > 0)
                                        {
                                            mPlayerPosition.Y -= depth.Y;
                                        }
                                        else
                                        {
                                            mPlayerPosition.Y += depth.Y;
                                        }
                                    }
                                }
                                mIsOnSurface = true;
                                mIsChangingContactSurface = false;
                                mIsOnPlatform = false;
                                mIsAdjusting = false;
                                mAnimatedPlayer.ResumeAnimation();
                                bounds = GetPlayerBounds();
                             
                                break;
                            }
                        // Pushes only when the level scrolls Left or Down: by −|depth.Y| for Left
                        // and +|depth.X| for Down. In any other direction there is no push, but
                        // the landing flags below are still set.
                        case TileCollision.BottomLeftRamp:
                            {
                                var tileBounds = mLevel.GetTileBounds(x, y);
                                var depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                                if (depth != Vector2.Zero)
                                {
                                    if (mLevel.ScrollDirection == ScrollDirection.Left)
                                    {
                                        // An airborne or adjusting player takes the full depth. A
                                        // player already running on the surface takes half, so a
                                        // 6-pixel overlap moves it by 3, easing it along the slope
                                        // over several frames.
                                        if (!mIsOnSurface)
                                        {
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        else if (mIsAdjusting)
                                        {
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        else
                                        {
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y / 2;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y / 2;
                                            }
                                        }
                                    }
                                    else if (mLevel.ScrollDirection == ScrollDirection.Down)
                                    {
                                        if (!mIsOnSurface)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        else if (mIsAdjusting)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        else
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X / 2;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X / 2;
                                            }
                                        }
                                    }
                                }
                                // Ramps count as platforms, so the look-ahead after the switch
                                // runs for them as well.
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();
                                bounds = GetPlayerBounds();
                             
                                break;
                            }
                        // Pushes only for Left scroll, by +|depth.Y|, or Up scroll, by +|depth.X|.
                        // The full or half depth rule is the same as for the other ramps.
                        case TileCollision.TopLeftRamp:
                            {
                                var tileBounds = mLevel.GetTileBounds(x, y);
                                var depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                                if (depth != Vector2.Zero)
                                {
                                    if (mLevel.ScrollDirection == ScrollDirection.Left)
                                    {
                                        if (!mIsOnSurface)
                                        {
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        else if (mIsAdjusting)
                                        {
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        else
                                        {
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y / 2;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y / 2;
                                            }
                                        }
                                    }
                                    else if (mLevel.ScrollDirection == ScrollDirection.Up)
                                    {
                                        if (!mIsOnSurface)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        else if (mIsAdjusting)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        else
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X / 2;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X / 2;
                                            }
                                        }
                                    }
                                }
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();
                                bounds = GetPlayerBounds();
                             
                                break;
                            }
                        // Pushes only for Right scroll, by −|depth.Y|, or Down scroll, by
                        // −|depth.X|. Half depth applies while on the surface and not adjusting.
                        case TileCollision.BottomRightRamp:
                            {
                                var tileBounds = mLevel.GetTileBounds(x, y);
                                var depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                                if (depth != Vector2.Zero)
                                {
                                    if (mLevel.ScrollDirection == ScrollDirection.Right)
                                    {
                                        if (!mIsOnSurface)
                                        {
                                            if(depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        else if(mIsAdjusting)
                                        {
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        else
                                        {
                                            if (depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y / 2;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y / 2;
                                            }
                                        }
                                    }
                                    else if(mLevel.ScrollDirection == ScrollDirection.Down)
                                    { 
                                        if (!mIsOnSurface)
                                        {
                                            if(depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        else if(mIsAdjusting)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        else
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X / 2;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X += depth.X / 2;
                                            }
                                        }
                                    }
                                }
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();
                                bounds = GetPlayerBounds();
                             
                                break;
                            }
                        // Pushes only for Right scroll, by +|depth.Y|, or Up scroll, by
                        // −|depth.X|. Half depth applies while on the surface and not adjusting.
                        case TileCollision.TopRightRamp:
                            {
                                var tileBounds = mLevel.GetTileBounds(x, y);
                                var depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                                if (depth != Vector2.Zero)
                                {
                                    if (mLevel.ScrollDirection == ScrollDirection.Right)
                                    {
                                        if (!mIsOnSurface)
                                        {
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        else if (mIsAdjusting)
                                        {
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                        else
                                        {
                                            if (depth.Y < 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y / 2;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y / 2;
                                            }
                                        }
                                    }
                                    else if (mLevel.ScrollDirection == ScrollDirection.Up)
                                    {
                                        if (!mIsOnSurface)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        else if (mIsAdjusting)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        else
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X / 2;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X += depth.X / 2;
                                            }
                                        }
                                    }
                                }
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();
                                bounds = GetPlayerBounds();
                             
                                break;
                            }
                        // Boosts and is then resolved exactly like a Platform tile. BoostSpeed
                        // runs for each SpeedBoost tile the box overlaps, on every frame the
                        // overlap lasts.
                        case TileCollision.SpeedBoost:
                            {
                                BoostSpeed();
                                goto case TileCollision.Platform;
                            }
                        // The player leaves the surface with no push, and the animation pauses and
                        // inverts as it does for a flip.
                        case TileCollision.Edge:
                            {
                                mIsOnSurface = false;
                                mIsOnPlatform = false;
                                // During a corner approach the player only becomes airborne.
                                // Otherwise ApplyPhysics starts moving it toward the current
                                // contact side.
                                if (mIsApproachingCorner)
                                {
                                    mIsChangingContactSurface = false;
                                }
                                else
                                {
                                    mIsChangingContactSurface = true;
                                }
                                mIsAdjusting = false;
                                mAnimatedPlayer.PauseAnimation();
                                mAnimatedPlayer.InvertAnimation();
                                bounds = GetPlayerBounds();
                                break;
                            }
                        // On a surface it pushes by |depth| away from the contact side, the same
                        // rule as Impassable. In the air it adds the signed depth on the contact
                        // axis only.
                        case TileCollision.Platform:
                            {
                                var tileBounds = mLevel.GetTileBounds(x, y);
                                var depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                                if (depth != Vector2.Zero)
                                {
                                    if (mIsOnSurface)
                                    {
                                        if(ContactSurface == ContactSurface.Left)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                        }
                                        else if(ContactSurface == ContactSurface.Right)
                                        {
                                            if (depth.X > 0)
                                            {
                                                mPlayerPosition.X -= depth.X;
                                            }
                                            else
                                            {
                                                mPlayerPosition.X += depth.X;
                                            }
                                        }
                                        else if(ContactSurface == ContactSurface.Top)
                                        {
                                            if(depth.Y > 0)
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                        }
                                        else if(ContactSurface == ContactSurface.Bottom)
                                        {
                                            if(depth.Y > 0)
                                            {
                                                mPlayerPosition.Y -= depth.Y;
                                            }
                                            else
                                            {
                                                mPlayerPosition.Y += depth.Y;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Airborne landing uses depth with its sign, so the
                                        // direction of the push follows the overlap and not the
                                        // contact side.
                                        if (ContactSurface == ContactSurface.Left || ContactSurface == ContactSurface.Right)
                                        {
                                            mPlayerPosition.X += depth.X;
                                        }
                                        else if (ContactSurface == ContactSurface.Top || ContactSurface == ContactSurface.Bottom)
                                        {
                                            mPlayerPosition.Y += depth.Y;
                                        }
                                    }
                                }
                                mIsOnSurface = true;
                                mIsOnPlatform = true;
                                mIsAdjusting = false;
                                mIsChangingContactSurface = false;
                                mAnimatedPlayer.ResumeAnimation();
                                bounds = GetPlayerBounds();
                                break;
                            }
                        // Kills the player only when the level's Index is nonzero. KillPlayer
                        // ignores repeated calls after death.
                        case TileCollision.Obstacle:
                            {
                                if(mLevel.Index != 0)
                                    KillPlayer();
                                break;
                            }
                        // Acts like a tap while on a surface. In the air it is ignored and does
                        // not set mChangeWhenLand.
                        case TileCollision.Jump:
                            {
                                if(mIsOnSurface)
                                {
                                    ChangeContactSurface();
                                }
                                break;
                            }
                        // Only sets a flag. The owner reads ExitReached and decides what happens
                        // next.
                        case TileCollision.Exit:
                            {
                                OnExitReached();
                                break;
                            }
                    }

                    // The platform look-ahead runs after every tile while mIsOnPlatform is true,
                    // including tiles the switch did not handle. For each scroll direction and
                    // contact side it checks three tiles: the current one, the next one ahead, and
                    // the diagonal one step ahead and one toward the contact side. If none of them
                    // is a Platform or the ramp matching that pair, the platform ends and a
                    // surface change starts.
                    if(mIsOnPlatform)
                    {
                        // Handles platform placement in different ways
                        if (mLevel.ScrollDirection == ScrollDirection.Up)
                        {
                            // Scrolling Up on the right side checks ahead at (x, y−1) and
                            // diagonally at (x+1, y−1). A BottomRightRamp diagonal makes the move
                            // an adjustment, so the player stays on a surface.
                            if (ContactSurface == ContactSurface.Right)
                            {
                                if(collision != TileCollision.TopRightRamp)
                                {
                                    if (collision != TileCollision.Platform)
                                    {
                                        var tile = mLevel.GetTileCollision(x, y - 1);
                                        if (tile != TileCollision.TopRightRamp)
                                        {
                                            if (tile != TileCollision.Platform)
                                            {
                                                var nextTile = mLevel.GetTileCollision(x + 1, y - 1);
                                                if (nextTile != TileCollision.TopRightRamp)
                                                {
                                                    if (nextTile != TileCollision.Platform)
                                                    {
                                                        if (nextTile == TileCollision.BottomRightRamp)
                                                        {
                                                            mIsAdjusting = true;
                                                        }
                                                        else
                                                        {
                                                            mIsAdjusting = false;
                                                        }
                                                        // ApplyPhysics now carries the player toward the
                                                        // contact side. mIsOnPlatform is not cleared here,
                                                        // so the check repeats for the remaining tiles in
                                                        // the loop.
                                                        mIsChangingContactSurface = true;
                                                        bounds = GetPlayerBounds();
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    
                                }
                            }
                            else if (ContactSurface == ContactSurface.Left)
                            {
                                // Scrolling Up on the left side checks ahead at (x, y−1) and
                                // diagonally at (x−1, y−1). A BottomLeftRamp diagonal makes it an
                                // adjustment.
                                if (collision != TileCollision.TopLeftRamp)
                                {
                                    if (collision != TileCollision.Platform)
                                    {
                                        var tile = mLevel.GetTileCollision(x, y - 1);
                                        if (tile != TileCollision.TopLeftRamp)
                                        {
                                            if (tile != TileCollision.Platform)
                                            {
                                                var nextTile = mLevel.GetTileCollision(x - 1, y - 1);
                                                if (nextTile != TileCollision.TopLeftRamp)
                                                {
                                                    if (nextTile != TileCollision.Platform)
                                                    {
                                                        if (nextTile == TileCollision.BottomLeftRamp)
                                                        {
                                                            mIsAdjusting = true;
                                                        }
                                                        else
                                                        {
                                                            mIsAdjusting = false;
                                                        }
                                                        mIsChangingContactSurface = true;
                                                        bounds = GetPlayerBounds();
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        } 
                        else if (mLevel.ScrollDirection == ScrollDirection.Right)
                        {
                            // Scrolling Right on the top side checks ahead at (x+1, y) and
                            // diagonally at (x+1, y−1). A TopLeftRamp diagonal makes it an
                            // adjustment.
                            if (ContactSurface == ContactSurface.Top)
                            {
                                if (collision != TileCollision.TopRightRamp)
                                {
                                    if (collision != TileCollision.Platform)
                                    {
                                        var tile = mLevel.GetTileCollision(x + 1, y);
                                        if (tile != TileCollision.TopRightRamp)
                                        {
                                            if (tile != TileCollision.Platform)
                                            {
                                                var nextTile = mLevel.GetTileCollision(x + 1, y - 1);
                                                if (nextTile != TileCollision.TopRightRamp)
                                                {
                                                    if (nextTile != TileCollision.Platform)
                                                    {
                                                        if (nextTile == TileCollision.TopLeftRamp)
                                                        {
                                                            mIsAdjusting = true;
                                                        }
                                                        else
                                                        {
                                                            mIsAdjusting = false;
                                                        }
                                                        mIsChangingContactSurface = true;
                                                        bounds = GetPlayerBounds();
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                            else if (ContactSurface == ContactSurface.Bottom)
                            {
                                // Scrolling Right on the bottom side checks ahead at (x+1, y) and
                                // diagonally at (x+1, y+1). A BottomLeftRamp diagonal makes it an
                                // adjustment.
                                if (collision != TileCollision.BottomRightRamp)
                                {
                                    if (collision != TileCollision.Platform)
                                    {
                                        var tile = mLevel.GetTileCollision(x + 1, y);
                                        if (tile != TileCollision.BottomRightRamp)
                                        {
                                            if (tile != TileCollision.Platform)
                                            {
                                                var nextTile = mLevel.GetTileCollision(x + 1, y + 1);
                                                if (nextTile != TileCollision.BottomRightRamp)
                                                {
                                                    if (nextTile != TileCollision.Platform)
                                                    {
                                                        if (nextTile == TileCollision.BottomLeftRamp)
                                                        {
                                                            mIsAdjusting = true;
                                                        }
                                                        else
                                                        {
                                                            mIsAdjusting = false;
                                                        }
                                                        mIsChangingContactSurface = true;
                                                        bounds = GetPlayerBounds();
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if(mLevel.ScrollDirection == ScrollDirection.Down)
                        {
                            // Scrolling Down on the right side checks ahead at (x, y+1) and
                            // diagonally at (x+1, y+1). A TopRightRamp diagonal makes it an
                            // adjustment.
                            if (ContactSurface == ContactSurface.Right)
                            {
                                if (collision != TileCollision.BottomRightRamp)
                                {
                                    if (collision != TileCollision.Platform)
                                    {
                                        var tile = mLevel.GetTileCollision(x, y + 1);
                                        if (tile != TileCollision.BottomRightRamp)
                                        {
                                            if (tile != TileCollision.Platform)
                                            {
                                                var nextTile = mLevel.GetTileCollision(x + 1, y + 1);
                                                if (nextTile != TileCollision.BottomRightRamp)
                                                {
                                                    if (nextTile != TileCollision.Platform)
                                                    {
                                                        if (nextTile == TileCollision.TopRightRamp)
                                                        {
                                                            mIsAdjusting = true;
                                                        }
                                                        else
                                                        {
                                                            mIsAdjusting = false;
                                                        }
                                                        mIsChangingContactSurface = true;
                                                        bounds = GetPlayerBounds();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (ContactSurface == ContactSurface.Left)
                            {
                                // Scrolling Down on the left side checks ahead at (x, y+1) and
                                // diagonally at (x−1, y+1). A TopLeftRamp diagonal makes it an
                                // adjustment.
                                if (collision != TileCollision.BottomLeftRamp)
                                {
                                    if (collision != TileCollision.Platform)
                                    {
                                        var tile = mLevel.GetTileCollision(x, y + 1);
                                        if (tile != TileCollision.BottomLeftRamp)
                                        {
                                            if (tile != TileCollision.Platform)
                                            {
                                                var nextTile = mLevel.GetTileCollision(x - 1, y + 1);
                                                if (nextTile != TileCollision.BottomLeftRamp)
                                                {
                                                    if (nextTile != TileCollision.Platform)
                                                    {
                                                        if (nextTile == TileCollision.TopLeftRamp)
                                                        {
                                                            mIsAdjusting = true;
                                                        }
                                                        else
                                                        {
                                                            mIsAdjusting = false;
                                                        }
                                                        mIsChangingContactSurface = true;
                                                        bounds = GetPlayerBounds();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (mLevel.ScrollDirection == ScrollDirection.Left)
                        {
                            // Scrolling Left on the top side checks ahead at (x−1, y) and
                            // diagonally at (x−1, y−1). A TopRightRamp diagonal makes it an
                            // adjustment.
                            if(ContactSurface == ContactSurface.Top)
                            {
                                if (collision != TileCollision.TopLeftRamp)
                                {
                                    if (collision != TileCollision.Platform)
                                    {
                                        var tile = mLevel.GetTileCollision(x - 1, y);
                                        if (tile != TileCollision.TopLeftRamp)
                                        {
                                            if (tile != TileCollision.Platform)
                                            {
                                                var nextTile = mLevel.GetTileCollision(x - 1, y - 1);
                                                if (nextTile != TileCollision.TopLeftRamp)
                                                {
                                                    if (nextTile != TileCollision.Platform)
                                                    {
                                                        if (nextTile == TileCollision.TopRightRamp)
                                                        {
                                                            mIsAdjusting = true;
                                                        }
                                                        else
                                                        {
                                                            mIsAdjusting = false;
                                                        }
                                                        mIsChangingContactSurface = true;
                                                        bounds = GetPlayerBounds();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if(ContactSurface == ContactSurface.Bottom)
                            {
                                // Scrolling Left on the bottom side checks ahead at (x−1, y) and
                                // diagonally at (x−1, y+1). A BottomRightRamp diagonal makes it an
                                // adjustment. Any pairing of scroll direction and contact side not
                                // listed here gets no look-ahead.
                                if (collision != TileCollision.BottomLeftRamp)
                                {
                                    if (collision != TileCollision.Platform)
                                    {
                                        var tile = mLevel.GetTileCollision(x - 1, y);
                                        if (tile != TileCollision.BottomLeftRamp)
                                        {
                                            if (tile != TileCollision.Platform)
                                            {
                                                var nextTile = mLevel.GetTileCollision(x - 1, y + 1);
                                                if (nextTile != TileCollision.BottomLeftRamp)
                                                {
                                                    if (nextTile != TileCollision.Platform)
                                                    {
                                                        if (nextTile == TileCollision.BottomRightRamp)
                                                        {
                                                            mIsAdjusting = true;
                                                        }
                                                        else
                                                        {
                                                            mIsAdjusting = false;
                                                        }
                                                        mIsChangingContactSurface = true;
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
                    
                }
            }
        }

        // Creates a rectangle from the player's position for collision handling 
        public Rectangle GetPlayerBounds()
        {
            // Converts to level coordinates with the cached camera. The int casts below truncate
            // toward zero, so 12.9 becomes 12.
            var realPosition = mPlayerPosition + mCameraPosition;

            return new Rectangle((int)realPosition.X, (int)realPosition.Y, (int)mPlayerSize.X, (int)mPlayerSize.Y);
        }

        // Kills the player
        private void KillPlayer()
        {
            // The guard makes death a one-time event until Reset sets mIsAlive again. Later
            // obstacle hits replay neither the animation nor the sound.
            if(mIsAlive)
            {
                // Other sounds are stopped before the death sound is started, and the song is
                // stopped last.
                AudioManager.StopSounds();
                mAnimatedPlayer.PlayAnimation(mDeathAnimation);
                AudioManager.PlaySound("player_death");
                AudioManager.StopSong();
                mIsAlive = false;
            }
        }

        // Flags that the plays has reached the level's exit
        private void OnExitReached()
        {
            // Stays true until the next Reset.
            mExitReached = true;
        }

        // Boosts the level and player's speed by a factor 
        private void BoostSpeed()
        {
            // The sound plays on every call, in every tier.
            AudioManager.PlaySound("speed_boost");
            // The first boost multiplies by 1.09, the second by 1.06 and each later one by 1.03,
            // rounding the speeds to whole numbers. A scroll speed of 100 becomes 109, then 116,
            // then 119. A drift speed of 13 becomes 14, then 15, and then stays at 15, because 15
            // × 1.03 rounds back to 15.
            if (mBoostCounter == 0)
            {
                mScrollMultiplier = 1.09f;
                mLevel.ScrollSpeed = (float)Math.Round(mLevel.ScrollSpeed *1.09f);
                // The background speed rises by exactly 1 on each boost, whatever the tier.
                mLevel.BackgroundSpeed += 1;
                mMovementSpeed = (float)Math.Round(mMovementSpeed * 1.09f);
                // Starting from 0.95, the corner multiplier goes to 1.00, then 1.04, then 1.07,
                // and grows by 0.03 with each later boost.
                mBoostMultiplier += 0.05f;
                mBoostCounter++;
            }
            else if (mBoostCounter == 1)
            {
                mScrollMultiplier = mScrollMultiplier * 1.06f;
                mLevel.ScrollSpeed = (float)Math.Round(mLevel.ScrollSpeed *1.06f);
                mLevel.BackgroundSpeed += 1;
                mMovementSpeed = (float)Math.Round(mMovementSpeed * 1.06f);
                mBoostMultiplier += 0.04f;
                mBoostCounter++;
            }
            else
            {
                // Every boost after the second uses this tier, and the counter keeps counting past
                // 2.
                mScrollMultiplier = mScrollMultiplier * 1.03f;
                mLevel.ScrollSpeed = (float)Math.Round(mLevel.ScrollSpeed *1.03f);
                mLevel.BackgroundSpeed += 1;
                mMovementSpeed = (float)Math.Round(mMovementSpeed * 1.03f);
                mBoostMultiplier += 0.03f;
                mBoostCounter++;
            }
        }

        // Resets the level's speed and the player's movement speed
        private void ResetSpeed()
        {
            // Restores the level and drift speeds along with the boost state. mScrollMultiplier is
            // left for Reset to set.
            mLevel.ScrollSpeed = mLevel.DefaultScrollSpeed;
            mLevel.BackgroundSpeed = mLevel.DefaultBackgroundSpeed;
            mMovementSpeed = mDefaultMovementSpeed;
            // The corner approach starts just below velocity; after the first boost it moves at
            // full velocity.
            mBoostMultiplier = 0.95f;
            mBoostCounter = 0;
        }
    }
}
