/*
 * End-of-level menu that shows a completion headline, the score as a menu item, and a "try again"
 * hint when the score is below 100. The constructor picks which menu items appear from the level
 * index and the score. LoadContent sizes the fonts and precomputes the hint positions that Draw
 * uses. Update tracks time on screen and, once the display limit passes, returns to the main menu
 * as the Menu item and the cancel action do; Retry and Continue load a gameplay screen instead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Vision_Android
{
    class LevelCompletedScreen : MenuScreen
    {
        private ContentManager mContentManager;
        private SpriteBatch mSpriteBatch;

        private Viewport mViewport;

        private int mLevelIndex;
        /// <summary>
        /// Score value shown by the score item; a value below 100 also enables Retry and the hint
        /// text.
        /// </summary>
        private int mLevelCollectedPercent;

        private SpriteFont mCompletionFont;
        private SpriteFont mRetryFont;
        private string mCompletionString;
        private string mRetryStringOne;
        private string mRetryStringTwo;
        private Vector2 mRetryStringOnePosition;
        private Vector2 mRetryStringTwoPosition;
        
        private bool mHasBeenClosed;
        /// <summary>
        /// Text scale shared by every string drawn here; it is set in LoadContent.
        /// </summary>
        private float scale;

        private TimeSpan mScreenTimer;
        /// <summary>
        /// Parses as 1 minute 20 seconds, the time on screen after which the main menu loads
        /// automatically.
        /// </summary>
        private TimeSpan mDisplayLimit = TimeSpan.Parse("0.00:01:20.00");

        public LevelCompletedScreen(int levelIndex, int collectedPercent)
            : base("WELL DONE")
        {
            mLevelIndex = levelIndex;
            mLevelCollectedPercent = collectedPercent;
            // Cleared as soon as the screen is constructed, before it is shown.
            Game.IsOnGameplayScreen = false;

            MenuItem scoreMenuItem = new MenuItem("SCORE:", mLevelCollectedPercent, true);
            MenuItem retryMenuItem = new MenuItem("RETRY");
            MenuItem continueMenuItem = new MenuItem("CONTINUE");
            MenuItem mainMenuItem = new MenuItem("MENU");

            retryMenuItem.Selected += RetryMenuItemSelected;
            continueMenuItem.Selected += ContinueMenuItemSelected;
            mainMenuItem.Selected += MainMenuItemSelected;

            MenuItems.Add(scoreMenuItem);

            // A score of 100 or more leaves Retry out.
            if (mLevelCollectedPercent < 100)
                MenuItems.Add(retryMenuItem);

            // Continue is offered only after levels 1 and 2; level 3 or any other index shows no
            // Continue.
            if (mLevelIndex >= 1 && mLevelIndex < 3)
                MenuItems.Add(continueMenuItem);
            
            MenuItems.Add(mainMenuItem);

            this.TransitionOnTime = TimeSpan.FromSeconds(1.00);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);

            mHasBeenClosed = false;

            mScreenTimer = TimeSpan.Zero;
        }

        public override void LoadContent()
        {
            if (mContentManager == null)
                mContentManager = new ContentManager(ScreenManager.Game.Services, "Content");

            // Loads the shared menu item content through this screen's content manager, which
            // UnloadContent later unloads.
            MenuItem.LoadContent(mContentManager);

            mViewport = this.ScreenManager.GraphicsDevice.Viewport;
            mSpriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);

            // At a differential of 1.5 or more, LoadFont picks the larger fonts and the scale
            // halves the differential, e.g. 2.0 gives 1.0 on futura_28. Below 1.5 the smaller
            // fonts are scaled by the differential itself, e.g. 1.2.
            if (DisplayUtils.VerticalResolutionDifferential >= 1.5)
            {
                scale = 0.5f * DisplayUtils.VerticalResolutionDifferential;
            }
            else
            {
                scale = 1.0f * DisplayUtils.VerticalResolutionDifferential;
            }

            mCompletionString = "YOUR VISION PREVAILED";
            mRetryStringOne = "TRY AGAIN";
            mRetryStringTwo = "TO INCREASE YOUR SCORE";
            LoadFont();

            // LoadFont must run first, because these positions measure mRetryFont. Each line is
            // centred from its scaled width. With Continue present the first line sits at
            // height/2.35, otherwise at height/2.19: about 340 against about 365 on an 800-high
            // viewport. The second line sits one scaled line spacing below the first.
            if (mLevelIndex >= 1 && mLevelIndex < 3)
            {
                mRetryStringOnePosition = new Vector2((mViewport.Width / 2) - (mRetryFont.MeasureString(mRetryStringOne).X * scale / 2), mViewport.Height / 2.35f);
                mRetryStringTwoPosition = new Vector2((mViewport.Width / 2) - (mRetryFont.MeasureString(mRetryStringTwo).X * scale / 2), (mViewport.Height / 2.35f) + (mRetryFont.LineSpacing * scale));
            }
            else
            {
                mRetryStringOnePosition = new Vector2((mViewport.Width / 2) - (mRetryFont.MeasureString(mRetryStringOne).X * scale / 2), mViewport.Height / 2.19f);
                mRetryStringTwoPosition = new Vector2((mViewport.Width / 2) - (mRetryFont.MeasureString(mRetryStringTwo).X * scale / 2), (mViewport.Height / 2.19f) + (mRetryFont.LineSpacing * scale));
            }
        }

        private void LoadFont()
        {
            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mCompletionFont = mContentManager.Load<SpriteFont>("Fonts/futura_18");
                mRetryFont = mContentManager.Load<SpriteFont>("Fonts/futura_13");
            }
            else
            {
                mCompletionFont = mContentManager.Load<SpriteFont>("Fonts/futura_28");
                mRetryFont = mContentManager.Load<SpriteFont>("Fonts/futura_18");
            }
        }

        public override void UnloadContent()
        {
            mContentManager.Unload();
            mSpriteBatch.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            mSpriteBatch.Begin();

            // The headline is centred the same way at one sixth of the viewport height, and its
            // grey level follows TransitionAlpha so it fades with the screen.
            mSpriteBatch.DrawString(mCompletionFont, mCompletionString, new Vector2((mViewport.Width / 2) - (mCompletionFont.MeasureString(mCompletionString).X * scale / 2), mViewport.Height / 6.0f), new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), 0f, new Vector2(0, 0), scale, SpriteEffects.None, 1f);

            if (mLevelCollectedPercent < 100)
            {
                mSpriteBatch.DrawString(mRetryFont, mRetryStringOne, mRetryStringOnePosition, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), 0f, new Vector2(0, 0), scale, SpriteEffects.None, 1f);
                mSpriteBatch.DrawString(mRetryFont, mRetryStringTwo, mRetryStringTwoPosition, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), 0f, new Vector2(0, 0), scale, SpriteEffects.None, 1f);
            }

            mSpriteBatch.End();

            // The base menu is drawn after the text, so its items are layered over it.
            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Elapsed time accumulates on every update, whether or not the screen has focus.
            mScreenTimer += gameTime.ElapsedGameTime;

            // When the flag is set, the shared menu item content is reloaded once and the flag is
            // cleared.
            if (mHasBeenClosed == true)
            {
                MenuItem.LoadContent(mContentManager);
                mHasBeenClosed = false;
            }

            // Once the limit passes, the music stops and the screen stack is replaced with the
            // background and main menu.
            if (mScreenTimer >= mDisplayLimit)
            {
                AudioManager.StopSong();

                LoadingScreen.Load(this.ScreenManager, true, ControllingPlayer, new BackgroundScreen(), new MainMenuScreen());
            }
        }

        private void ContinueMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            // The assignment raises the stored index by one and passes the new value, so after
            // level 2 this loads level 3. The song is not stopped on this path.
            LoadingScreen.Load(this.ScreenManager, true, e.PlayerIndex, new GameplayScreen(mLevelIndex = mLevelIndex + 1));
        }

        private void RetryMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            AudioManager.StopSong();

            LoadingScreen.Load(this.ScreenManager, true, e.PlayerIndex, new GameplayScreen(mLevelIndex));
        }

        void MainMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            AudioManager.StopSong();

            LoadingScreen.Load(this.ScreenManager, true, e.PlayerIndex,
                new BackgroundScreen(),
                new MainMenuScreen());
        }

        /// <summary>
        /// Back on this screen goes to the main menu without stopping the song, unlike the Menu
        /// item.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            LoadingScreen.Load(this.ScreenManager, true, playerIndex, new BackgroundScreen(), new MainMenuScreen());
        }
    }
}
