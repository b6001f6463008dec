/*
 * Keeps per-level statistics in a text file under local application data, one space-separated line
 * per level. Every load reads the whole file into a dictionary keyed by level index. A save merges
 * one level's new figures into that dictionary and rewrites the entire file, so the lines of other
 * levels stay as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Vision_Android
{
    /// <summary>
    /// Stores the statistics of every level in one file, a line a level:
    /// index, attempts, best completion and best collection.
    /// </summary>
    static class DataManager
    {
        private static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                    Environment.SpecialFolderOption.Create),
                    "Vision_Android", "statistics.txt");
            }
        }

        /// <summary>
        /// Adds the attempts to those stored for the level and keeps the better percentages.
        /// </summary>
        public static void SaveData(LevelData levelData)
        {
            // Merge example: stored 5 attempts, 40% complete and 60% collected, plus a run of 2
            // attempts, 70% and 30%, gives 7 attempts, 70% and 60%.
            Dictionary<int, LevelData> levels = LoadLevels();
            LevelData stored = LoadData(levelData.Index);

            stored.Attempts += levelData.Attempts;
            stored.PercentComplete = Math.Max(stored.PercentComplete, levelData.PercentComplete);
            stored.PercentCollected = Math.Max(stored.PercentCollected, levelData.PercentCollected);
            levels[levelData.Index] = stored;

            List<string> lines = new List<string>();

            foreach (LevelData level in levels.Values)
            {
                lines.Add(String.Format("{0} {1} {2} {3}", level.Index, level.Attempts, level.PercentComplete, level.PercentCollected));
            }

            // The folder may not exist on the first save, and creating it first keeps
            // WriteAllLines from failing.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }

        public static LevelData LoadData(int index)
        {
            LevelData levelData;

            // A level that was never saved gets fresh data built from its index alone.
            if (!LoadLevels().TryGetValue(index, out levelData))
            {
                levelData = new LevelData(index);
            }

            return levelData;
        }

        private static Dictionary<int, LevelData> LoadLevels()
        {
            Dictionary<int, LevelData> levels = new Dictionary<int, LevelData>();

            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    // Each line must hold four space-separated integers as SaveData writes them; a
                    // shorter or non-numeric line makes the indexing or int.Parse throw.
                    string[] values = line.Split(' ');
                    LevelData levelData = new LevelData(int.Parse(values[0]));

                    levelData.Attempts = int.Parse(values[1]);
                    levelData.PercentComplete = int.Parse(values[2]);
                    levelData.PercentCollected = int.Parse(values[3]);
                    levels[levelData.Index] = levelData;
                }
            }

            return levels;
        }
    }
}
