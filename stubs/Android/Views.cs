// Stand-in for the phone's view that shows the game.
namespace Android.Views
{
    class View
    {
    }
}
