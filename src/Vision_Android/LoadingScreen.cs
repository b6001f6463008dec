/*
 * Replaces the current screen stack with a new set of screens, drawing a "LOADING" plate in
 * between when asked. Load tells every existing screen to exit and pushes this screen. Draw
 * notices when this is the only screen left and it is active, and the following Update removes
 * this screen and adds the queued screens. Because the flag is set in Draw and acted on in Update,
 * at least one frame of loading text is drawn before the new screens are added.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Vision_Android
{
    class LoadingScreen : GameScreen
    {
        /// <summary>
        /// Whether to draw the backgrounds and loading text; when false, this screen draws nothing.
        /// </summary>
        private bool mLoadingIsSlow;
        /// <summary>
        /// Set in Draw and read in Update; once it is true, the swap happens on the next update.
        /// </summary>
        private bool mOtherScreensAreGone;
        private GameScreen[] mScreensToLoad;
        private Texture2D mBackgroundTexture;
        private Texture2D mTextBackgroundTexture;

        // fields for content and spritebatch
        private ContentManager mContent;
        private SpriteBatch mSpriteBatch;

        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.mLoadingIsSlow = loadingIsSlow;
            this.mScreensToLoad = screensToLoad;

            // Keeps this screen out of screen serialization.
            this.IsSerializable = false;

            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// The constructor is private, so every loading screen comes through here, after the
        /// current screens have been told to exit.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
            PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);
            // Added after the others are told to exit, so it stays on the stack while they
            // transition off.
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        public override void LoadContent()
        {
            if (mContent == null)
                mContent = new ContentManager(ScreenManager.Game.Services, "Content");

            mSpriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);

            mBackgroundTexture = mContent.Load<Texture2D>("Backgrounds/menu");
            mTextBackgroundTexture = mContent.Load<Texture2D>("Overlays/menu_btn_inactive");
        }

        public override void UnloadContent()
        {
            mContent.Unload();
            mSpriteBatch.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            // Once this is the only active screen, all previous screens have finished transitioning off.
            //
            if (this.ScreenState == ScreenState.Active && this.ScreenManager.GetScreens().Length == 1)
            {
                mOtherScreensAreGone = true;
            }

            // Draw the loading text, if loading is slow.
            //
            if (mLoadingIsSlow == true)
            {
                float scale;

                // Same rule as the level completed screen: at a differential of 1.5 or more the
                // scale is half the differential, otherwise the differential itself.
                if (DisplayUtils.VerticalResolutionDifferential >= 1.5)
                {
                    scale = 0.5f * DisplayUtils.VerticalResolutionDifferential;
                }
                else
                {
                    scale = 1.0f * DisplayUtils.VerticalResolutionDifferential;
                }

                SpriteFont font = this.ScreenManager.Font;
                Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString("LOADING") * scale;
                // Top-left corner that centres the scaled text in the viewport.
                Vector2 textPosition = (viewportSize - textSize) / 2;

                Color defaultColor = new Color(102, 232, 255);
                Color color = defaultColor * TransitionAlpha;

                Rectangle backgroundFrame = new Rectangle(0, 0, viewport.Width, viewport.Height);
                Vector2 textureSize = new Vector2(mTextBackgroundTexture.Width, mTextBackgroundTexture.Height);

                // The plate is the texture scaled by 0.625 times the vertical differential and
                // 0.66666 times the horizontal one, e.g. 320 by 96 at differentials of 1.0 becomes
                // 213 by 60. It is centred horizontally and vertically on textPosition.Y.
                double height = textureSize.Y * (DisplayUtils.VerticalResolutionDifferential * 0.625);
                double width = textureSize.X * (DisplayUtils.HorizontalResolutionDifferential * 0.66666);

                Vector2 newBackgroundFramePosition = new Vector2((viewport.Width - (float)width) / 2, textPosition.Y - (float)height / 2);
                Rectangle newBackgroundFrame = new Rectangle((int)newBackgroundFramePosition.X, (int)newBackgroundFramePosition.Y, Convert.ToInt32(width), Convert.ToInt32(height));

                // Setting the origin half a line down puts the text's vertical centre on
                // textPosition.Y, matching the plate's centre.
                Vector2 textOrigin = new Vector2(0, font.LineSpacing / 2);

                // Draw the full-screen background, then the text plate and the text centred on it.

                mSpriteBatch.Begin();

                mSpriteBatch.Draw(mBackgroundTexture, backgroundFrame, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
                mSpriteBatch.Draw(mTextBackgroundTexture, newBackgroundFrame, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
                mSpriteBatch.DrawString(font, "LOADING", textPosition, color, 0, textOrigin, scale, SpriteEffects.None, 0);

                mSpriteBatch.End();
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens are gone we can load the game content.
            //
            if (mOtherScreensAreGone)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in mScreensToLoad)
                {
                    // Null entries in the params array are skipped.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }
                // Resets elapsed game time so the time spent creating and loading the new screens
                // is not treated as one long frame afterwards.
                ScreenManager.Game.ResetElapsedTime();
            }
        }
    }
}
