using Microsoft.Xna.Framework;
using Vision_Android;

namespace Vision_Android_Lite
{
    class LevelSelectScreen : MenuScreen
    {
        /// <summary>
        /// Constructs the screen
        /// </summary>
        public LevelSelectScreen()
            : base("SELECT\n LEVEL")
        {
            // Initialize the menu items.
            InitializeMenuItems();
        }

        /// <summary>
        /// Initialize the menu item and add the corresponding events.
        /// </summary>
        private void InitializeMenuItems()
        {
            // Create the menu items.
            MenuItem levelOneItem = new MenuItem("LEVEL 1");
            MenuItem levelTwoItem = new MenuItem("LEVEL 2");
            MenuItem levelThreeItem = new MenuItem("LEVEL 3");

            // Hook up menu events.
            levelOneItem.Selected += LevelOneSelected;
            levelTwoItem.Selected += LevelTwoSelected;
            levelThreeItem.Selected += LevelThreeSelected;

            // Add the menu items to the menu itself.
            MenuItems.Add(levelOneItem);
            MenuItems.Add(levelTwoItem);
            MenuItems.Add(levelThreeItem);
        }

        /// <summary>
        /// Event handler for when level 1 is selected.
        /// </summary>
        private void LevelOneSelected(object sender, PlayerIndexEventArgs e)
        {
            // The menu song is stopped and the gameplay flag set before the level is loaded.
            AudioManager.StopSong();

            // Set condition that the current screen is a gameplay screen.
            Game.IsOnGameplayScreen = true;

            // Set the level number accordingly.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(1));
            // LoadingScreen.Load has already told every screen to exit; this removes the screen at
            // once instead of waiting for its transition.
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Event handler for when level 2 is selected.
        /// </summary>
        private void LevelTwoSelected(object sender, PlayerIndexEventArgs e)
        {
            AudioManager.StopSong();

            // Set condition that the current screen is a gameplay screen.
            Game.IsOnGameplayScreen = true;

            // Set the level number accordingly.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(2));
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Event handler for when level 3 is selected.
        /// </summary>
        private void LevelThreeSelected(object sender, PlayerIndexEventArgs e)
        {
            // Set condition that the current screen is a gameplay screen.
            Game.IsOnGameplayScreen = true;

            AudioManager.StopSong();

            // Set the level number accordingly.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(3));
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// When the user cancels the screen, close it and hide the ad view.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Closes the banner shown when this screen was opened from the main menu.
            AdManager.CloseAdView();
            ScreenManager.RemoveScreen(this);
        }
    }
}
