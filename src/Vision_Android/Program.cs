/*
 * Entry point: runs the full game until it exits, then disposes it.
 */
namespace Vision_Android
{
    static class Program
    {
        static void Main()
        {
            using (Game game = new Game())
            {
                game.Run();
            }
        }
    }
}
