using System.Collections.Generic;
using Android.App;
using Vision_Android;

namespace Vision_Android_Lite
{
    /// <summary>
    /// The Lite game, starting on the main menu, hosted by the phone's activity.
    /// </summary>
    class Game : PhoneGame
    {
        /// <summary>
        /// The phone activity that hosts the game.
        /// </summary>
        public static Activity Activity { get; set; }

        /// <summary>
        /// BUY GAME starts a new game in this process. MonoGame's desktop platform, when a game
        /// is finalized, ends SDL and the input of the games that still run, so none is let go.
        /// </summary>
        private static readonly List<Game> Games = new List<Game>();

        public Game()
            : base(new BackgroundScreen(), new MainMenuScreen())
        {
            Games.Add(this);

            // The view the activity shows, as the phone's game view is.
            Services.AddService(typeof(Android.Views.View), new Android.Views.View());
        }
    }
}
