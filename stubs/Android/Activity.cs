// Stand-in for the phone's activity that hosts the Lite game. This phone has no store app:
// a market: address is refused, any other address is written to the console as opened.
using System;
using Android.Content;
using Android.Views;

namespace Android.App
{
    class Activity
    {
        public View ContentView { get; private set; }

        public bool IsTaskInBackground { get; private set; }

        public void StartActivity(Intent intent)
        {
            if (intent.Data.ToString().StartsWith("market:"))
            {
                throw new ActivityNotFoundException("No activity found to handle " + intent.Data);
            }

            Console.WriteLine("Opened {0}", intent.Data);
        }

        public void SetContentView(View view)
        {
            ContentView = view;
        }

        public bool MoveTaskToBack(bool nonRoot)
        {
            IsTaskInBackground = true;
            Console.WriteLine("The app moved to the background");
            return true;
        }
    }
}
