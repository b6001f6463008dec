/*
 * Sets the static Activity before the Lite game is constructed, then runs the game until it exits.
 */
using Android.App;

namespace Vision_Android_Lite
{
    static class Program
    {
        static void Main()
        {
            Game.Activity = new Activity();

            using (Game game = new Game())
            {
                game.Run();
            }
        }
    }
}
