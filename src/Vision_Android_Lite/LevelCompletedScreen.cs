using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using Android.App;
using Android.Content;
using Android.Net;
using Vision_Android;

namespace Vision_Android_Lite
{
    class LevelCompletedScreen : MenuScreen
    {
        #region Private Variables
        ContentManager mContent;
        SpriteBatch mSpriteBatch;

        bool mHasBeenClosed;

        TimeSpan mScreenTimer;

        SpriteFont mInfoFont;
        Vector2 mInfoTextPositionOne;
        Vector2 mInfoTextPositionTwo;
        Vector2 mInfoTextPositionThree;
        Vector2 mInfoTextPositionFour;

        string mInfoTextOne;
        string mInfoTextTwo;
        string mInfoTextThree;
        string mInfoTextFour;
        #endregion

        #region Public Methods
        /// <summary>
        /// Constructs the screen.
        /// </summary>
        public LevelCompletedScreen() : base("GAME OVER")
        {
            // Set condition that the current screen is not a gameplay screen of any sort.
            Game.IsOnGameplayScreen = false;

            // Create menu items.
            MenuItem buyMenuItem = new MenuItem("BUY GAME");
            MenuItem mainMenuItem = new MenuItem("MENU");


            // Hook up events to the menu items, if any.
            mainMenuItem.Selected += MainMenuItemSelected;
            buyMenuItem.Selected += BuyGameSelected;


            // Add the menu items to the menu itself.
            MenuItems.Add(buyMenuItem);
            MenuItems.Add(mainMenuItem);


            // Set up animation parameters.
            TransitionOnTime = TimeSpan.FromSeconds(1);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);


            // Set up timers and bools.
            mScreenTimer = TimeSpan.Zero;
            mHasBeenClosed = false;
        }

        /// <summary>
        /// Loads graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            if (mContent == null)
            {
                mContent = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            mSpriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            
            MenuItem.LoadContent(mContent);

            LoadFont();

            mInfoTextOne = "BUY THE GAME TO";
            mInfoTextTwo = "UNLOCK THREE COMPLETE";
            mInfoTextThree = "ADVERT FREE LEVELS";
            mInfoTextFour = "AND STATISTICS";

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Four lines centred horizontally, starting at about a fifth of the height and stacked
            // one LineSpacing apart; e.g. an 800 pixel height puts the first line at about y=154.
            mInfoTextPositionOne = new Vector2(viewport.Width / 2 - mInfoFont.MeasureString(mInfoTextOne).X / 2, viewport.Height / 5.2f);
            mInfoTextPositionTwo = new Vector2(viewport.Width / 2 - mInfoFont.MeasureString(mInfoTextTwo).X / 2, viewport.Height / 5.2f + mInfoFont.LineSpacing);
            mInfoTextPositionThree = new Vector2(viewport.Width / 2 - mInfoFont.MeasureString(mInfoTextThree).X / 2, viewport.Height / 5.2f + 2 * mInfoFont.LineSpacing);
            mInfoTextPositionFour = new Vector2(viewport.Width / 2 - mInfoFont.MeasureString(mInfoTextFour).X / 2, viewport.Height / 5.2f + 3 * mInfoFont.LineSpacing);
        }

        /// <summary>
        /// Loads the font based on the resolution scale.
        /// </summary>
        private void LoadFont()
        {
            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mInfoFont = mContent.Load<SpriteFont>("Fonts/futura_18");
            }
            else
            {
                mInfoFont = mContent.Load<SpriteFont>("Fonts/futura_28");
            }
        }

        /// <summary>
        /// Unloads graphics content for the screen.
        /// </summary>
        public override void UnloadContent()
        {
            mContent.Unload();
            mSpriteBatch.Dispose();
        }

        /// <summary>
        /// Draws the screen on the screen manager.
        /// </summary>
        /// <param name="gameTime">A snapshot of the Game timing values for this method to use.</param>
        public override void Draw(GameTime gameTime)
        {
            mSpriteBatch.Begin();
            // All four lines fade with the screen transition by scaling each colour channel by
            // TransitionAlpha.
            mSpriteBatch.DrawString(mInfoFont, mInfoTextOne, mInfoTextPositionOne, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            mSpriteBatch.DrawString(mInfoFont, mInfoTextTwo, mInfoTextPositionTwo, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            mSpriteBatch.DrawString(mInfoFont, mInfoTextThree, mInfoTextPositionThree, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            mSpriteBatch.DrawString(mInfoFont, mInfoTextFour, mInfoTextPositionFour, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            mSpriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Updates the screen manager.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="otherScreenHasFocus">If another screen has focus.</param>
        /// <param name="coveredByOtherScreen">If covered by another screen.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If the screen was closed, reload the content.
            if (mHasBeenClosed)
            {
                MenuItem.LoadContent(mContent);
                mHasBeenClosed = false;
            }

            // Countdown to screen closure.
            mScreenTimer += gameTime.ElapsedGameTime;

            // After a certain length of time, transition to the main menu.
            TimeSpan menuTimerLimit = TimeSpan.Parse("0.00:01:20.00");
            if (mScreenTimer >= menuTimerLimit)
            {
                // Transition to main menu, with the banner hidden as on the other ways there.
                AdManager.CloseAdView();
                LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new MainMenuScreen());
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Event handler for when the Buy Game menu item is selected.
        /// </summary>
        void BuyGameSelected(object sender, PlayerIndexEventArgs e)
        {
            var gamePackage = "com.melsarelsoftware.visionthegame";

            // The market scheme needs an app that handles it; without one StartActivity throws
            // ActivityNotFoundException and the web store page opens instead.
            try {
                // Try and launch the app in the Play Store app.
                Game.Activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + gamePackage)));
            } catch (ActivityNotFoundException) {
                // Otherwise, launch the app in the user's browser.
                Game.Activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + gamePackage)));
            }

            AudioManager.StopSong();
            AdManager.CloseAdView();

            // After the store page launches, a new Game is created and its view replaces the
            // activity content, restarting the game from scratch.
            var game = new Game();
            Game.Activity.SetContentView((Android.Views.View)game.Services.GetService(typeof(Android.Views.View)));
            game.Run();
        }

        /// <summary>
        /// Event handler for when the menu item is selected.
        /// </summary>
        void MainMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            // The banner is hidden before moving on, since the main menu does not show it.
            AdManager.CloseAdView();
            LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new MainMenuScreen());
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// When the user cancels the screen, return to the main menu.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            AdManager.CloseAdView();
            LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new MainMenuScreen());
        }
        #endregion
    }
}
