using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Vision_Android;

namespace Vision_Android_Lite
{
    class GameplayScreen : GameScreen
    {
        // Resources used by game
        private ContentManager mContent;
        private SpriteBatch mSpriteBatch;

        // Background textures
        private Texture2D mBackgroundTexture, mBackgroundShadowTexture;

        // Environment background rectangles used to calculate background scroll
        private Rectangle mMiddleBackground, mMiddleBelowBackground, mMiddleUpperBackground;
        private Rectangle mRightSideMiddleBackground, mRightSideLowerBackground, mRightSideUpperBackground;
        private Rectangle mLeftSideMiddleBackground, mLeftSideLowerBackground, mLeftSideUpperBackground;

        // Graphics viewport to store screen width and height
        private Viewport mViewport;

        // Level object that represents the gameplay background, player and enemies
        private Level mLevel;
        private int mLevelIndex;

        // Touch variable to figure out when the screen has been touched
        private bool mHasBeenTouched;

        // Rectangle that represents the size of the screen
        private Rectangle mScreenSize;

        // TimeSpan that represents how long to display for trial users
        private TimeSpan mTrialTimeLimit;

        // Ad management variables
        private int mNumberOfAdMovements; // Number of times player has reached point where the advertisement must be move
        private bool mIsAdAtTop; // Boolean to figure out where the ad is currently positioned

        // Gets content manager
        public ContentManager Content
        {
            get { return mContent; }
        }

        // Gets the level
        public Level Level
        {
            get { return mLevel; }
        }

        // Constructor
        public GameplayScreen(int levelIndex)
        {
            // Initialize variables
            mLevelIndex = levelIndex;
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);

            // Set Game to unpaused
            Game.IsPaused = false;
            
            // Initially set the touch variable to false
            mHasBeenTouched = false;

            // Set the trial time limit for this level
            if (mLevelIndex == 3)
            {
                // The trial limit is measured against LevelTimer; the 'hell' level gets a longer
                // run, 34.6 s instead of 30.5 s.
                mTrialTimeLimit = new TimeSpan(0, 0, 0, 34, 600);
            }
            else
            {
                mTrialTimeLimit = new TimeSpan(0, 0, 0, 30, 500);
            }

            // Initialize and display the advertisement
            if (mLevelIndex == 3)
            {
                // Display the ad at the top of the screen for the 'hell' level
                AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Top);
                mIsAdAtTop = true;
            }
            else
            {
                mIsAdAtTop = false;
            }

            // Counts how many scheduled ad moves have happened on this run; each threshold in
            // Update fires only while the counter holds its expected value, so every move happens
            // once.
            mNumberOfAdMovements = 0;
        }

        // Load game content
        public override void LoadContent()
        {
            // Load game content
            if (mContent == null)
            {
                // The ContentManager is created once and reused if LoadContent runs again.
                mContent = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            // Initialize the SpriteBatch
            mSpriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            // Get the viewport
            mViewport = ScreenManager.GraphicsDevice.Viewport;

            // Get the screen size
            mScreenSize = new Rectangle(0, 0, mViewport.Width, mViewport.Height);

            LoadLevel();
        }

        // Load the backgrounds and level
        private void LoadLevel()
        {
            // Safety check to unload the levels
            if (mLevel != null)
            {
                // Reloading a level unloads everything the shared ContentManager holds, including
                // fonts loaded through it, before loading again.
                UnloadContent();
            }

            // Load all background images
            LoadBackground();

            // Create and initialize a level
            string levelPath = String.Format("Content/Levels/{0}.txt", mLevelIndex);
            // The level file is read from the title container by index, so the file name and the
            // background asset level_{n} must use the same number.
            using (Stream stream = TitleContainer.OpenStream(levelPath))
            {
                // The stream is disposed as soon as the constructor returns, so Level must read
                // all of it inside its constructor.
                mLevel = new Level(Content, mViewport, stream, mLevelIndex, levelPath);
            }
        }

        // Load all background images
        private void LoadBackground()
        {
            // Assign all background textures
            mBackgroundTexture = mContent.Load<Texture2D>(String.Format("Backgrounds/level_{0}", mLevelIndex));
            mBackgroundShadowTexture = mContent.Load<Texture2D>("Backgrounds/level_shadow");

            // Assign all background rectangles that represent a direction on a viewport from screen
            mMiddleBackground = new Rectangle(0, 0, mViewport.Width, mViewport.Height);
            // The texture is tiled on a 3x3 grid of viewport-sized rectangles centred on the
            // screen, so a neighbouring tile is always ready to fill the screen whichever way it
            // scrolls.
            mMiddleBelowBackground = new Rectangle(0, mViewport.Height, mViewport.Width, mViewport.Height);
            mMiddleUpperBackground = new Rectangle(0, -mViewport.Height, mViewport.Width, mViewport.Height);
            mRightSideMiddleBackground = new Rectangle(mViewport.Width, 0, mViewport.Width, mViewport.Height);
            mRightSideLowerBackground = new Rectangle(mViewport.Width, mViewport.Height, mViewport.Width, mViewport.Height);
            mRightSideUpperBackground = new Rectangle(mViewport.Width, -mViewport.Height, mViewport.Width, mViewport.Height);
            mLeftSideMiddleBackground = new Rectangle(-mViewport.Width, 0, mViewport.Width, mViewport.Height);
            mLeftSideLowerBackground = new Rectangle(-mViewport.Width, mViewport.Height, mViewport.Width, mViewport.Height);
            mLeftSideUpperBackground = new Rectangle(-mViewport.Width, -mViewport.Height, mViewport.Width, mViewport.Height);
        }

        // Unload game content
        public override void UnloadContent()
        {
            // Disposes every asset loaded through this screen's ContentManager; the manager itself
            // is kept and used again by LoadContent.
            mContent.Unload();
        }

        // Draw game
        public override void Draw(GameTime gameTime)
        {
            mSpriteBatch.Begin();

            // Middle background
            mSpriteBatch.Draw(mBackgroundTexture, mMiddleBackground, Color.White);
            mSpriteBatch.Draw(mBackgroundTexture, mMiddleBelowBackground, Color.White);
            mSpriteBatch.Draw(mBackgroundTexture, mMiddleUpperBackground, Color.White);
            // Right side background
            mSpriteBatch.Draw(mBackgroundTexture, mRightSideMiddleBackground, Color.White);
            mSpriteBatch.Draw(mBackgroundTexture, mRightSideLowerBackground, Color.White);
            mSpriteBatch.Draw(mBackgroundTexture, mRightSideUpperBackground, Color.White);
            // Left side background
            mSpriteBatch.Draw(mBackgroundTexture, mLeftSideMiddleBackground, Color.White);
            mSpriteBatch.Draw(mBackgroundTexture, mLeftSideLowerBackground, Color.White);
            mSpriteBatch.Draw(mBackgroundTexture, mLeftSideUpperBackground, Color.White);
            // Shadow background
            mSpriteBatch.Draw(mBackgroundShadowTexture, mScreenSize, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            mSpriteBatch.End();

            // Draw level
            mLevel.Draw(gameTime, mSpriteBatch);

            // Draw the game background fading in or out as a result of state change
            if (TransitionPosition > 0)
            {
                // Fading the back buffer after the level is drawn darkens the whole frame, the
                // level included, during a transition.
                ScreenManager.FadeBackBufferToBlack(1.0f - TransitionAlpha);
            }
        }

        // Update the Gameplay screen
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Input-driven pausing and ad moves happen only while this screen is active. While
            // another screen covers it, the level and timer are not updated.
            if (IsActive)
            {
                if (!Game.IsPaused)
                {
                    // Scroll the background as long as the player is alive and not at a corner
                    if (mLevel.Player.IsAlive && !mLevel.Player.IsApproachingCorner)
                    {
                        ScrollBackground();
                    }

                    // Update the level
                    mLevel.Update(gameTime);

                    // Check what level we are on to handle advertisement movement
                    if (mLevelIndex == 1)
                    {
                        // Move the ad to the top after 29.2 seconds have passed
                        if (mNumberOfAdMovements < 1 && mLevel.LevelTimer >= new TimeSpan(0, 0, 0, 29, 200))
                        {
                            // Display the ad at the top of the screen
                            AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Top);
                            mNumberOfAdMovements++;
                            mIsAdAtTop = true;
                        }
                    }
                    else if (mLevelIndex == 2)
                    {
                        // Move the ad to the top after 12 seconds have passed
                        if (mNumberOfAdMovements < 1 && mLevel.LevelTimer >= new TimeSpan(0, 0, 0, 12, 0))
                        {
                            // Display the ad at the top of the screen
                            AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Top);
                            mNumberOfAdMovements++;
                            mIsAdAtTop = true;
                        }
                    }
                    else if (mLevelIndex == 3)
                    {
                        // Move the ad at the initial position to the bottom after 5.2 seconds have passed
                        if (mNumberOfAdMovements < 1 && mLevel.LevelTimer >= new TimeSpan(0, 0, 0, 5, 200))
                        {
                            // Display the ad at the bottom of the screen
                            AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Bottom);
                            mNumberOfAdMovements++;
                            mIsAdAtTop = false;
                        }
                        // Move the ad from the bottom to the top
                        else if (mNumberOfAdMovements > 0 && mNumberOfAdMovements < 2 && mLevel.LevelTimer >= new TimeSpan(0, 0, 0, 18, 500))
                        {
                            // Display the ad at the top of the screen
                            AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Top);
                            mNumberOfAdMovements++;
                            mIsAdAtTop = true;
                        }
                        // Move the ad back to the bottom
                        else if (mNumberOfAdMovements > 1 && mNumberOfAdMovements < 3 && mLevel.LevelTimer >= new TimeSpan(0, 0, 0, 33, 500))
                        {
                            // Display the ad at the bottom of the screen
                            AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Bottom);
                            mNumberOfAdMovements++;
                            mIsAdAtTop = false;
                        }
                    }

                    // Check if the trial time limit has been expired
                    if (mLevel.LevelTimer >= mTrialTimeLimit)
                    {
                        // Play the level completed song
                        AudioManager.PlaySong("level_completed");
                        // Move the advertisement back to the bottom
                        if (mIsAdAtTop)
                        {
                            AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Bottom);
                        }
                        // Go to the level completed screen
                        LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new LevelCompletedScreen());
                    }

                    // Check if the player is dead to reset the ad movements
                    if (!this.Level.Player.IsAlive)
                    {
                        mNumberOfAdMovements = 0;

                        // Set the initial state of the ad
                        if (mLevelIndex == 3)
                        {
                            mIsAdAtTop = true;
                        }
                        else
                        {
                            mIsAdAtTop = false;
                        }
                    }
                }
                else
                {
                    // Handle the unpause from gameplay screen
                    // Since this is called before pause screen is constructed, the fonts have not been loaded
                    // Call the fonts to load and not be null when pause screen loads
                    MenuItem.LoadContent(mContent);
                    
                    // Move the ad to the bottom when the player is paused
                    AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Bottom);
                    
                    // Unpause the game
                    if (!mIsAdAtTop)
                    {
                        ScreenManager.AddScreen(new PauseScreen(), null);
                    }
                    else
                    {
                        // Ad is at the top
                        ScreenManager.AddScreen(new PauseScreen(mIsAdAtTop), null);
                    }
                }
            }
        }

        // Scroll the background when called in the Update method
        private void ScrollBackground()
        {
            // Only the axis of the current scroll direction is shifted and wrapped; the other axis
            // keeps its original grid offsets.
            if (mLevel.ScrollDirection == ScrollDirection.Down)
            {
                // Scroll background in the down direction

                // Increment each 'Middle' background position to its scroll speed
                mMiddleBackground.Y -= mLevel.BackgroundSpeed;
                mMiddleBelowBackground.Y -= mLevel.BackgroundSpeed;
                mMiddleUpperBackground.Y -= mLevel.BackgroundSpeed;
                // Increment each 'RightSide' background position to its scroll speed
                mRightSideLowerBackground.Y -= mLevel.BackgroundSpeed;
                mRightSideMiddleBackground.Y -= mLevel.BackgroundSpeed;
                mRightSideUpperBackground.Y -= mLevel.BackgroundSpeed;
                // Increment each 'LeftSide' background position to its scroll speed
                mLeftSideMiddleBackground.Y -= mLevel.BackgroundSpeed;
                mLeftSideLowerBackground.Y -= mLevel.BackgroundSpeed;
                mLeftSideUpperBackground.Y -= mLevel.BackgroundSpeed;

                // Wrap the 'Middle' background
                if (mMiddleBackground.Y + mViewport.Height <= 0)
                {
                    // Down scroll moves every tile up; a tile whose bottom edge has passed the top
                    // of the screen is re-attached below the tile that was directly under it, so
                    // the column of three tiles stays gapless. Example: height 800, speed 4, the
                    // middle tile reaches Y = -800 and is placed at upper.Y + 800.
                    mMiddleBackground.Y = mMiddleUpperBackground.Y + mViewport.Height;
                }
                if (mMiddleBelowBackground.Y + mViewport.Height <= 0)
                {
                    mMiddleBelowBackground.Y = mMiddleBackground.Y + mViewport.Height;
                }
                if (mMiddleUpperBackground.Y + mViewport.Height <= 0)
                {
                    mMiddleUpperBackground.Y = mMiddleBelowBackground.Y + mViewport.Height;
                }
                // Wrap the 'RightSide' background
                if (mRightSideMiddleBackground.Y + mViewport.Height <= 0)
                {
                    mRightSideMiddleBackground.Y = mRightSideUpperBackground.Y + mViewport.Height;
                }
                if (mRightSideLowerBackground.Y + mViewport.Height <= 0)
                {
                    mRightSideLowerBackground.Y = mRightSideMiddleBackground.Y + mViewport.Height;
                }
                if (mRightSideUpperBackground.Y + mViewport.Height <= 0)
                {
                    // This right-side tile is re-attached relative to the middle column's lower
                    // tile rather than its own column; both columns share the same Y values, so
                    // the resulting position is the same.
                    mRightSideUpperBackground.Y = mMiddleBelowBackground.Y + mViewport.Height;
                }
                // Wrap the 'LeftSide' background
                if (mLeftSideMiddleBackground.Y + mViewport.Height <= 0)
                {
                    mLeftSideMiddleBackground.Y = mLeftSideUpperBackground.Y + mViewport.Height;
                }
                if (mLeftSideLowerBackground.Y + mViewport.Height <= 0)
                {
                    mLeftSideLowerBackground.Y = mLeftSideMiddleBackground.Y + mViewport.Height;
                }
                if (mLeftSideUpperBackground.Y + mViewport.Height <= 0)
                {
                    mLeftSideUpperBackground.Y = mLeftSideLowerBackground.Y + mViewport.Height;
                }
            }
            else if (mLevel.ScrollDirection == ScrollDirection.Up)
            {
                // Scroll background in the up direction

                // Increment each 'Middle' background position to its scroll speed
                mMiddleBackground.Y += mLevel.BackgroundSpeed;
                mMiddleBelowBackground.Y += mLevel.BackgroundSpeed;
                mMiddleUpperBackground.Y += mLevel.BackgroundSpeed;
                // Increment each 'RightSide' background position to its scroll speed
                mRightSideLowerBackground.Y += mLevel.BackgroundSpeed;
                mRightSideMiddleBackground.Y += mLevel.BackgroundSpeed;
                mRightSideUpperBackground.Y += mLevel.BackgroundSpeed;
                // Increment each 'LeftSide' background position to its scroll speed
                mLeftSideMiddleBackground.Y += mLevel.BackgroundSpeed;
                mLeftSideLowerBackground.Y += mLevel.BackgroundSpeed;
                mLeftSideUpperBackground.Y += mLevel.BackgroundSpeed;

                // Wrap the 'Middle' background
                if (mMiddleBackground.Y >= mViewport.Height)
                {
                    // Up scroll moves every tile down; a tile whose top edge reaches the bottom of
                    // the screen is re-attached above the tile that now sits at the top of its
                    // column, keeping the column continuous.
                    mMiddleBackground.Y = mMiddleBelowBackground.Y - mViewport.Height;
                }
                if (mMiddleBelowBackground.Y >= mViewport.Height)
                {
                    mMiddleBelowBackground.Y = mMiddleUpperBackground.Y - mViewport.Height;
                }
                if (mMiddleUpperBackground.Y >= mViewport.Height)
                {
                    mMiddleUpperBackground.Y = mMiddleBackground.Y - mViewport.Height;
                }
                // Wrap the 'RightSide' background
                if (mRightSideMiddleBackground.Y >= mViewport.Height)
                {
                    mRightSideMiddleBackground.Y = mRightSideLowerBackground.Y - mViewport.Height;
                }
                if (mRightSideLowerBackground.Y >= mViewport.Height)
                {
                    mRightSideLowerBackground.Y = mRightSideUpperBackground.Y - mViewport.Height;
                }
                if (mRightSideUpperBackground.Y >= mViewport.Height)
                {
                    mRightSideUpperBackground.Y = mRightSideMiddleBackground.Y - mViewport.Height;
                }
                // Wrap the 'LeftSide' background
                if (mLeftSideMiddleBackground.Y >= mViewport.Height)
                {
                    mLeftSideMiddleBackground.Y = mLeftSideLowerBackground.Y - mViewport.Height;
                }
                if (mLeftSideLowerBackground.Y >= mViewport.Height)
                {
                    mLeftSideLowerBackground.Y = mLeftSideUpperBackground.Y - mViewport.Height;
                }
                if (mLeftSideUpperBackground.Y >= mViewport.Height)
                {
                    mLeftSideUpperBackground.Y = mLeftSideMiddleBackground.Y - mViewport.Height;
                }
            }
            else if (mLevel.ScrollDirection == ScrollDirection.Right)
            {
                // Scroll background in the right direction

                // Increment each 'Middle' background position to its scroll speed
                mMiddleBackground.X -= mLevel.BackgroundSpeed;
                mMiddleBelowBackground.X -= mLevel.BackgroundSpeed;
                mMiddleUpperBackground.X -= mLevel.BackgroundSpeed;
                // Increment each 'RightSide' background position to its scroll speed
                mRightSideLowerBackground.X -= mLevel.BackgroundSpeed;
                mRightSideMiddleBackground.X -= mLevel.BackgroundSpeed;
                mRightSideUpperBackground.X -= mLevel.BackgroundSpeed;
                // Increment each 'LeftSide' background position to its scroll speed
                mLeftSideMiddleBackground.X -= mLevel.BackgroundSpeed;
                mLeftSideLowerBackground.X -= mLevel.BackgroundSpeed;
                mLeftSideUpperBackground.X -= mLevel.BackgroundSpeed;

                // Wrap the 'Middle' background
                if (mMiddleBackground.X + mViewport.Width <= 0)
                {
                    // Right scroll moves the tiles left; a tile fully off the left edge jumps to
                    // the right of the tile in the same row that is now furthest right. Example:
                    // width 480, the middle tile at X = -480 moves to leftSide.X + 480.
                    mMiddleBackground.X = mLeftSideMiddleBackground.X + mViewport.Width;
                }
                if (mMiddleBelowBackground.X + mViewport.Width <= 0)
                {
                    mMiddleBelowBackground.X = mLeftSideLowerBackground.X + mViewport.Width;
                }
                if (mMiddleUpperBackground.X + mViewport.Width <= 0)
                {
                    mMiddleUpperBackground.X = mLeftSideUpperBackground.X + mViewport.Width;
                }
                // Wrap the 'RightSide' background
                if (mRightSideMiddleBackground.X + mViewport.Width <= 0)
                {
                    mRightSideMiddleBackground.X = mMiddleBackground.X + mViewport.Width;
                }
                if (mRightSideLowerBackground.X + mViewport.Width <= 0)
                {
                    mRightSideLowerBackground.X = mMiddleBelowBackground.X + mViewport.Width;
                }
                if (mRightSideUpperBackground.X + mViewport.Width <= 0)
                {
                    mRightSideUpperBackground.X = mMiddleUpperBackground.X + mViewport.Width;
                }
                // Wrap the 'LeftSide' background
                if (mLeftSideMiddleBackground.X + mViewport.Width <= 0)
                {
                    mLeftSideMiddleBackground.X = mRightSideMiddleBackground.X + mViewport.Width;
                }
                if (mLeftSideLowerBackground.X + mViewport.Width <= 0)
                {
                    mLeftSideLowerBackground.X = mRightSideLowerBackground.X + mViewport.Width;
                }
                if (mLeftSideUpperBackground.X + mViewport.Width <= 0)
                {
                    mLeftSideUpperBackground.X = mRightSideUpperBackground.X + mViewport.Width;
                }
            }
            else if (mLevel.ScrollDirection == ScrollDirection.Left)
            {
                // Scroll background in the left direction

                // Increment each 'Middle' background position to its scroll speed
                mMiddleBackground.X += mLevel.BackgroundSpeed;
                mMiddleBelowBackground.X += mLevel.BackgroundSpeed;
                mMiddleUpperBackground.X += mLevel.BackgroundSpeed;
                // Increment each 'RightSide' background position to its scroll speed
                mRightSideLowerBackground.X += mLevel.BackgroundSpeed;
                mRightSideMiddleBackground.X += mLevel.BackgroundSpeed;
                mRightSideUpperBackground.X += mLevel.BackgroundSpeed;
                // Increment each 'LeftSide' background position to its scroll speed
                mLeftSideMiddleBackground.X += mLevel.BackgroundSpeed;
                mLeftSideLowerBackground.X += mLevel.BackgroundSpeed;
                mLeftSideUpperBackground.X += mLevel.BackgroundSpeed;

                // Wrap the 'Middle' background
                if (mMiddleBackground.X >= mViewport.Width)
                {
                    // Left scroll moves the tiles right; a tile past the right edge jumps to the
                    // left of the tile in the same row that is now furthest left.
                    mMiddleBackground.X = mRightSideMiddleBackground.X - mViewport.Width;
                }
                if (mMiddleBelowBackground.X >= mViewport.Width)
                {
                    mMiddleBelowBackground.X = mRightSideLowerBackground.X - mViewport.Width;
                }
                if (mMiddleUpperBackground.X >= mViewport.Width)
                {
                    mMiddleUpperBackground.X = mRightSideUpperBackground.X - mViewport.Width;
                }
                // Wrap the 'RightSide' background
                if (mRightSideMiddleBackground.X >= mViewport.Width)
                {
                    mRightSideMiddleBackground.X = mLeftSideMiddleBackground.X - mViewport.Width;
                }
                if (mRightSideLowerBackground.X >= mViewport.Width)
                {
                    mRightSideLowerBackground.X = mLeftSideLowerBackground.X - mViewport.Width;
                }
                if (mRightSideUpperBackground.X >= mViewport.Width)
                {
                    mRightSideUpperBackground.X = mLeftSideUpperBackground.X - mViewport.Width;
                }
                // Wrap the 'LeftSide' background
                if (mLeftSideMiddleBackground.X >= mViewport.Width)
                {
                    mLeftSideMiddleBackground.X = mMiddleBackground.X - mViewport.Width;
                }
                if (mLeftSideLowerBackground.X >= mViewport.Width)
                {
                    mLeftSideLowerBackground.X = mMiddleBelowBackground.X - mViewport.Width;
                }
                if (mLeftSideUpperBackground.X >= mViewport.Width)
                {
                    mLeftSideUpperBackground.X = mMiddleUpperBackground.X - mViewport.Width;
                }
            }
        }

        // Lets user control game with the gamepad otherwise they are on their own
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Check if the player can move if the screen has not been touched
            // Else nothing can happen because screen has already been touched
            if(!mHasBeenTouched)
            {
                // Taps made while the player is dead are ignored and do not set the touched flag.
                if (input.TouchState.Count >= 1 && mLevel.Player.IsAlive)
                {
                    mLevel.Player.HandleInput();
                    mHasBeenTouched = true;
                }
            }
            else
            {
                // Switch to untouched state
                if (input.TouchState.Count == 0)
                {
                    mHasBeenTouched = false;
                }
            }
            

            PlayerIndex player;
            // Back on the gamepad and Escape on the keyboard both only set the pause flag here.
            // The pause screen is added in the next Update.
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out player) ||
                input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out player))
            {
                // Pause the song
                AudioManager.PauseSong();

                // Pause the game
                Game.IsPaused = true;
            }
        }
    }
}
