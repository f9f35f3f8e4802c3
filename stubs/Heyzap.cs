// Stand-in for the Heyzap ads SDK (Heyzap): shows no ads, it records that ads were started and counts
// the interstitials the game shows.
namespace Heyzap
{
    public static class HeyzapAds
    {
        public static bool started;

        public static void Start(string publisherId, int options) => started = true;
    }

    public static class HZInterstitialAd
    {
        public static int shown;

        public static void Show() => shown++;
    }
}
