using Microsoft.Xna.Framework;

namespace Vision_Android
{
    /// <summary>
    /// Shown over a paused level: RESUME goes on where the level stopped, MENU saves the level
    /// data it was given and returns to the main menu.
    /// </summary>
    class PauseScreen : MenuScreen
    {
        private LevelData mLevelData;

        public PauseScreen(LevelData levelData)
        {
            mLevelData = levelData;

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
            DataManager.SaveData(mLevelData);
            AudioManager.StopSong();
            Game.IsOnGameplayScreen = false;

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new BackgroundScreen(), new MainMenuScreen());
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            Game.IsPaused = false;
            AudioManager.ResumeSong();
            ExitScreen();
        }
    }
}
