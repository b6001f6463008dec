using Microsoft.Xna.Framework;
using Vision_Android;

namespace Vision_Android_Lite
{
    /// <summary>
    /// Shown over a paused level, with the banner at the bottom: RESUME goes on where the level
    /// stopped, MENU returns to the main menu.
    /// </summary>
    class PauseScreen : MenuScreen
    {
        private bool mIsAdAtTop;

        public PauseScreen()
            : this(false)
        {
        }

        public PauseScreen(bool isAdAtTop)
        {
            mIsAdAtTop = isAdAtTop;

            MenuItem resumeMenuItem = new MenuItem("RESUME");
            MenuItem mainMenuItem = new MenuItem("MENU");

            resumeMenuItem.Selected += ResumeMenuItemSelected;
            mainMenuItem.Selected += MainMenuItemSelected;

            MenuItems.Add(resumeMenuItem);
            MenuItems.Add(mainMenuItem);
        }

        void ResumeMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        void MainMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            AdManager.CloseAdView();
            AudioManager.StopSong();
            Game.IsOnGameplayScreen = false;

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new BackgroundScreen(), new MainMenuScreen());
        }

        /// <summary>
        /// Resumes the level, with the banner back at the top where it was there.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            Game.IsPaused = false;
            AudioManager.ResumeSong();

            if (mIsAdAtTop)
            {
                AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Top);
            }

            ExitScreen();
        }
    }
}
