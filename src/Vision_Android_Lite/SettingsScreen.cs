using Microsoft.Xna.Framework;
using Vision_Android;

namespace Vision_Android_Lite
{
    /// <summary>
    /// The settings menu, opened from the main menu with the banner shown.
    /// </summary>
    class SettingsScreen : MenuScreen
    {
        public SettingsScreen()
            : base("SETTINGS")
        {
            MenuItem instructionsMenuItem = new MenuItem("INSTRUCTIONS");

            instructionsMenuItem.Selected += InstructionsMenuItemSelected;

            MenuItems.Add(instructionsMenuItem);
        }

        /// <summary>
        /// The banner is hidden while the instructions show; they show it again on Back.
        /// </summary>
        void InstructionsMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            AdManager.CloseAdView();
            ScreenManager.AddScreen(new InstructionsScreen(), e.PlayerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            AdManager.CloseAdView();
            ScreenManager.RemoveScreen(this);
        }
    }
}
