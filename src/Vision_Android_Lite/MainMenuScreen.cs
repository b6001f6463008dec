using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Android.App;
using Android.Content;
using Android.Net;
using Vision_Android;

namespace Vision_Android_Lite
{
    /// <summary>
    /// A screen that handles the display and logic related to the
    /// main menu items.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Private Variables
        ContentManager mContent;
        SpriteBatch mSpriteBatch;

        /// <summary>
        /// Ensures PlaySong is called only once per instance, on the first Update.
        /// </summary>
        bool mIsSongPlaying;

        Texture2D mLogoTexture;
        Texture2D mCopyrightTexture;
        #endregion

        #region Public Methods
        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen()
        {
            // Create menu items.
            MenuItem startMenuItem = new MenuItem("START");
            MenuItem settingsMenuItem = new MenuItem("SETTINGS");
            MenuItem buyItem = new MenuItem("BUY GAME");

            // Hook up events to the menu items, if any.
            startMenuItem.Selected += StartMenuItemSelected;
            settingsMenuItem.Selected += SettingsMenuItemSelected;
            buyItem.Selected += BuyGameMenuItemSelected;

            // Add the menu items to the menu itself.
            MenuItems.Add(startMenuItem);
            MenuItems.Add(settingsMenuItem);
            MenuItems.Add(buyItem);

            mIsSongPlaying = false;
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

            mLogoTexture = mContent.Load<Texture2D>("Overlays/menu_logo");

            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mCopyrightTexture = mContent.Load<Texture2D>("Overlays/menu_copyright_small");
            }
            else
            {
                mCopyrightTexture = mContent.Load<Texture2D>("Overlays/menu_copyright_large");
            }

            // Called after the textures are loaded so the base menu content loads last.
            base.LoadContent();
        }

        /// <summary>
        /// Unloads graphics content for the screen.
        /// </summary>
        public override void UnloadContent()
        {
            mContent.Unload();
        }

        /// <summary>
        /// Draws the screen on the screen manager.
        /// </summary>
        /// <param name="gameTime">A snapshot of the Game timing values for this method to use.</param>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // The logo fills about 63% of the viewport height keeping its aspect ratio; if that is
            // too wide it is fitted to the width instead. Example: an 800 pixel height gives a
            // logo about 507 pixels tall.
            double h = viewport.Height * 0.634375;
            double logoScale = h / mLogoTexture.Height;
            double w = mLogoTexture.Width * logoScale;

            if (w > viewport.Width)
            {
                w = viewport.Width;
                logoScale = w / mLogoTexture.Width;
                h = mLogoTexture.Height * logoScale;
            }

            Rectangle textureDestination;
            int centerX;

            centerX = (viewport.Width - Convert.ToInt32(w)) / 2;
            textureDestination = new Rectangle(centerX, 0, Convert.ToInt32(w), Convert.ToInt32(h));

            // At minimumm a 60 pixel border around the textures are wrote
            float copyrightScale;
            if ((mCopyrightTexture.Width + 120) >= viewport.Width)
            {
                copyrightScale = (viewport.Width / (mCopyrightTexture.Width + 120f));
            }
            else
            {
                copyrightScale = 1;
            }

            int sizeX = Convert.ToInt32(mCopyrightTexture.Width * copyrightScale);
            int sizeY = Convert.ToInt32(mCopyrightTexture.Height * copyrightScale);

            // Centred horizontally and drawn above the bottom edge with a gap of 6 pixels times
            // the scale.
            Rectangle copyRightTexDest = new Rectangle((viewport.Width - sizeX) / 2, viewport.Height - sizeY - Convert.ToInt32(6 * copyrightScale), sizeX, sizeY);

            mSpriteBatch.Begin();

            mSpriteBatch.Draw(mLogoTexture, textureDestination, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            mSpriteBatch.Draw(mCopyrightTexture, copyRightTexDest, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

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

            // Transition song only once.
            if (!mIsSongPlaying)
            {
                AudioManager.PlaySong("menu");
                mIsSongPlaying = true;
            }
        }
        #endregion

        #region Event Handlers
        
        /// <summary>
        /// Event handler for when the Start menu item is selected.
        /// </summary>
        void StartMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            // Render the ad view for the level select screen.
            ScreenManager.AddScreen(new LevelSelectScreen(), e.PlayerIndex);
            // The banner is shown after the level select screen is added and moved to the
            // bottom; settings shows it without moving it.
            AdManager.DisplayAdView();
            AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Bottom);
        }
        
        /// <summary>
        /// Event handler for when the Settings menu item is selected.
        /// </summary>
        void SettingsMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            // Render the ad view for the level select screen.
            ScreenManager.AddScreen(new SettingsScreen(), e.PlayerIndex);
            AdManager.DisplayAdView();
        }

        /// <summary>
        /// Event handler for when the Buy Game menu item is selected.
        /// </summary>
        void BuyGameMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            var gamePackage = "com.melsarelsoftware.visionthegame";

            try {
                // Try and launch the app in the Play Store app.
                Game.Activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + gamePackage)));
            } catch (ActivityNotFoundException) {
                // Otherwise, launch the app in the user's browser.
                Game.Activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + gamePackage)));
            }

            // Unlike the game-over screen, the ad banner is not closed here before the game
            // restarts.
            AudioManager.StopSong();

            var game = new Game();
            Game.Activity.SetContentView((Android.Views.View)game.Services.GetService(typeof(Android.Views.View)));
            game.Run();
        }

        /// <summary>
        /// When the user cancels the screen, move the app to the background.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Back from the main menu sends the task to the background instead of exiting; the
            // false argument means this only happens when this activity is the root of its task.
            Game.Activity.MoveTaskToBack(false);
        }
        #endregion
    }
}
