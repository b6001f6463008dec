/*
 * Loads one level's stored data once, at construction, and shows it as three entries under a
 * "LEVEL n" title.
 */
using System;

namespace Vision_Android
{
    /// <summary>
    /// The stored attempts, completion and collection of one level.
    /// </summary>
    class StatisticsScreen : MenuScreen
    {
        public StatisticsScreen(int levelIndex)
            : base(String.Format("LEVEL {0}", levelIndex))
        {
            LevelData levelData = DataManager.LoadData(levelIndex);

            // The last argument adds a percent sign, giving "ATTEMPTS: 3" but "COMPLETED: 40%".
            MenuItems.Add(new MenuItem("ATTEMPTS:", levelData.Attempts, false));
            MenuItems.Add(new MenuItem("COMPLETED:", levelData.PercentComplete, true));
            MenuItems.Add(new MenuItem("COLLECTED:", levelData.PercentCollected, true));
        }
    }
}
