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

        public Game()
            : base(new BackgroundScreen(), new MainMenuScreen())
        {
            // The view the activity shows, as the phone's game view is.
            Services.AddService(typeof(Android.Views.View), new Android.Views.View());
        }
    }
}
