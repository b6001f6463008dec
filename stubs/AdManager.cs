// Stand-in for the ad service of the Lite edition: it shows no ads, it keeps and prints what
// the game asks of it (the banner shown or hidden, its position, the interstitials shown).
using System;

namespace Vision_Android_Lite
{
    static class AdManager
    {
        public enum AdPositions
        {
            Top,
            Bottom,
        }

        public static bool IsAdViewShown { get; private set; }

        public static AdPositions AdViewPosition { get; private set; }

        public static int InterstitialAdsShown { get; private set; }

        public static void DisplayAdView()
        {
            IsAdViewShown = true;
            Console.WriteLine("Ad banner shown at the {0}", AdViewPosition);
        }

        public static void CloseAdView()
        {
            IsAdViewShown = false;
            Console.WriteLine("Ad banner hidden");
        }

        public static void ChangeAdViewPosition(int position)
        {
            AdViewPosition = (AdPositions)position;
            Console.WriteLine("Ad banner moved to the {0}", AdViewPosition);
        }

        public static void DisplayInterstitialAd()
        {
            InterstitialAdsShown++;
            Console.WriteLine("Interstitial ad shown");
        }
    }
}
