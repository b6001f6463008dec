/*
 * Three-item level picker whose behaviour depends on the selection type given at construction. In
 * gameplay mode a choice stops the music, flags gameplay and swaps the whole screen stack for the
 * chosen level through the loading screen. In statistics mode it pushes a statistics screen for
 * that level on top of this one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Vision_Android
{
    class LevelSelectScreen : MenuScreen
    {
        private SelectionType mSelectionType;
        public SelectionType SelectionType
        {
            get { return mSelectionType; }
        }

        /// <summary>
        /// Leaves mSelectionType at the enum's default value.
        /// </summary>
        public LevelSelectScreen()
            : base("SELECT\n LEVEL")
        {
            this.InitializeMenuItems();
        }

        public LevelSelectScreen(SelectionType selectionType)
            : base("SELECT\n LEVEL")
        {
            mSelectionType = selectionType;

            this.InitializeMenuItems();
        }

        /// <summary>
        /// Item order matches level numbers 1 to 3, and each item has its own handler.
        /// </summary>
        private void InitializeMenuItems()
        {
            MenuItem levelOne = new MenuItem("LEVEL 1");
            MenuItem levelTwo = new MenuItem("LEVEL 2");
            MenuItem levelThree = new MenuItem("LEVEL 3");

            levelOne.Selected += LevelOneSelected;
            levelTwo.Selected += LevelTwoSelected;
            levelThree.Selected += LevelThreeSelected;

            MenuItems.Add(levelOne);
            MenuItems.Add(levelTwo);
            MenuItems.Add(levelThree);
        }

        /// <summary>
        /// With any selection type other than Gameplay or Statistics, the tap does nothing.
        /// </summary>
        void LevelOneSelected(object sender, PlayerIndexEventArgs e)
        {
            if (mSelectionType == Vision_Android.SelectionType.Gameplay)
            {
                AudioManager.StopSong();

                Game.IsOnGameplayScreen = true;

                // Load already tells every screen to exit; removing this one straight away takes
                // it off the stack without waiting for its transition.
                LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(1));

                // Remove select level screen so a backpress does not return to this screen
                //
                ScreenManager.RemoveScreen(this);
            }
            else if (mSelectionType == Vision_Android.SelectionType.Statistics)
            {
                // This screen stays beneath the statistics screen, so backing out of statistics
                // returns here.
                ScreenManager.AddScreen(new StatisticsScreen(1), e.PlayerIndex);
            }
        }

        void LevelTwoSelected(object sender, PlayerIndexEventArgs e)
        {
            if (mSelectionType == Vision_Android.SelectionType.Gameplay)
            {
                AudioManager.StopSong();

                Game.IsOnGameplayScreen = true;

                LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(2));

                // Remove select level screen so a backpress does not return to this screen
                //
                ScreenManager.RemoveScreen(this);
            }
            else if (mSelectionType == Vision_Android.SelectionType.Statistics)
            {
                ScreenManager.AddScreen(new StatisticsScreen(2), e.PlayerIndex);
            }
        }

        /// <summary>
        /// Same as levels one and two, except the gameplay flag is set before the music stops.
        /// </summary>
        void LevelThreeSelected(object sender, PlayerIndexEventArgs e)
        {

            if (mSelectionType == Vision_Android.SelectionType.Gameplay)
            {
                Game.IsOnGameplayScreen = true;

                AudioManager.StopSong();

                LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(3));

                // Remove select level screen so a backpress does not return to this screen
                //
                ScreenManager.RemoveScreen(this);
            }
            else if (mSelectionType == Vision_Android.SelectionType.Statistics)
            {
                ScreenManager.AddScreen(new StatisticsScreen(3), e.PlayerIndex);
            }
        }
    }
}
