using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Vision_Android;

namespace Vision_Android_Lite
{
    class LoadingScreen : GameScreen
    {
        #region Private/Internal Variables
        private bool loadingIsSlow;
        private bool otherScreensAreGone;
        private GameScreen[] screensToLoad;

        Texture2D mBackgroundTexture;
        Texture2D mTextBackgroundTexture;

        ContentManager mContent;
        SpriteBatch mSpriteBatch;
        #endregion

        #region Methods
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="screenManager">The screen manager.</param>
        /// <param name="loadingIsSlow">If loading a certain object/action takes a bit.</param>
        /// <param name="screensToLoad">The screens to load.</param>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            
            // Loading screens are marked as not serializable.
            IsSerializable = false;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Uses a static callback to load a new a new loading screen and a screen/s that will not get automatically
        /// loaded by the loading screen.
        /// </summary>
        /// <param name="screenManager">The screen manager.</param>
        /// <param name="loadingIsSlow">If loading a certain object/action takes a bit.</param>
        /// <param name="controllingPlayer">The controlling player.</param>
        /// <param name="screensToLoad">The screens to load.</param>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                // Every current screen transitions off; the new screens are only added once the
                // loading screen is alone.
                screen.ExitScreen();
            }
            
            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);
            
            // Add the loading screen to the current screen.
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        /// <summary>
        /// Loads graphics for the screen.
        /// </summary>
        public override void LoadContent()
        {
            if (mContent == null)
            {
                mContent = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            mSpriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            mBackgroundTexture = mContent.Load<Texture2D>("Backgrounds/menu");
            mTextBackgroundTexture = mContent.Load<Texture2D>("Overlays/menu_btn_inactive");
        }

        /// <summary>
        /// Unloads graphics for the screen.
        /// </summary>
        public override void UnloadContent()
        {
            mContent.Unload();
            mSpriteBatch.Dispose();
        }

        /// <summary>
        /// Draw the screen manager while it is loading the screens/objects for the current screen.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only screen that is active, ready to load screens.
            if (ScreenState == ScreenState.Active && ScreenManager.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
            }

            // If the loading is slow, then draw the loading message.
            if (loadingIsSlow)
            {
                // Setup the font used for displaying the loading text.
                SpriteFont gameFont = ScreenManager.Font;

                float scale;
            
                // At large scales the text is halved to stop it growing too big, e.g. 2.0 becomes
                // 1.0 while 1.2 stays 1.2.
                if (DisplayUtils.VerticalResolutionDifferential >= 1.5)
                {
                    scale = 0.5f * DisplayUtils.VerticalResolutionDifferential;
                }
                else
                {
                    scale = 1f * DisplayUtils.VerticalResolutionDifferential;
                }

                // Setup viewport, dimensions and position for the text message.
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = gameFont.MeasureString("LOADING") * scale;
                Vector2 centerTextPos = (viewportSize - textSize) / 2;
                Color colorMelsaRel = new Color(102, 232, 255);
                Color targetColor = colorMelsaRel * TransitionAlpha;
                
                // Setup viewport, dimensions and position for the background rectangle.
                Rectangle viewportSizeRect = new Rectangle(0, 0, viewport.Width, viewport.Height);

                // Setup background image dimensions and position.
                Vector2 backgroundImageSize = new Vector2(mTextBackgroundTexture.Width, mTextBackgroundTexture.Height);

                // The panel is scaled by 0.625 vertically and 0.66666 horizontally from the
                // resolution scales, e.g. a 1.6 vertical scale makes it height times 1.0.
                double height = backgroundImageSize.Y * (DisplayUtils.VerticalResolutionDifferential * 0.625);
                double width = backgroundImageSize.X * (DisplayUtils.HorizontalResolutionDifferential * 0.66666);

                // The panel's vertical middle is aligned with the text's top edge, which the half
                // line spacing origin below offsets to match.
                Vector2 centerBkgImagePos = new Vector2((viewport.Width - (float)width) / 2, centerTextPos.Y - ((float)height / 2));
                Rectangle centerBkgImageRect = new Rectangle((int)centerBkgImagePos.X, (int)centerBkgImagePos.Y, Convert.ToInt32(width), Convert.ToInt32(height));

                // An origin half a line high lifts the text by that amount, centring it on the
                // panel's middle.
                Vector2 textOrigin = new Vector2(0, (gameFont.LineSpacing / 2));
                // Create a fade effect by transitioning the text alpha.
                mSpriteBatch.Begin();
                
                mSpriteBatch.Draw(mBackgroundTexture, viewportSizeRect, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
                mSpriteBatch.Draw(mTextBackgroundTexture, centerBkgImageRect, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
                mSpriteBatch.DrawString(gameFont, "LOADING", centerTextPos, targetColor, 0, textOrigin, scale, SpriteEffects.None, 0);
                
                mSpriteBatch.End();
            }
        }

        /// <summary>
        /// Updates the screen manager while loading a screen/s.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="otherScreenHasFocus">If another screen has focus.</param>
        /// <param name="coveredByOtherScreen">If covered by another screen.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have gone then we are free to load the new screen/s.
            if (otherScreensAreGone)
            {
                // Remove the current screen.
                ScreenManager.RemoveScreen(this);

                // Loop through the screens to load and add them.
                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries are skipped, so callers may pass null screens.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Finally, reset the game time so that the loading time does not add
                // to the first update of the new screen/s.
                ScreenManager.Game.ResetElapsedTime();
            }
        }
        #endregion
    }
}
