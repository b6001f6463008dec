namespace Vision_Android
{
    enum SelectionType
    {
        Gameplay,
        Statistics,
    }

    /// <summary>
    /// The statistics of one level: attempts, and the best completion and collection in percent.
    /// </summary>
    struct LevelData
    {
        public LevelData(int index)
        {
            Index = index;
            Attempts = 0;
            PercentComplete = 0;
            PercentCollected = 0;
        }

        public int Index { get; set; }

        public int Attempts { get; set; }

        public int PercentComplete { get; set; }

        public int PercentCollected { get; set; }
    }
}
