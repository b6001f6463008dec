namespace Vision_Android
{
    /// <summary>
    /// The full game, starting on the main menu.
    /// </summary>
    class Game : PhoneGame
    {
        public Game()
            : base(new BackgroundScreen(), new MainMenuScreen())
        {
        }
    }
}
