// Stand-in for StartApp's Unity plugin: not the ad network. It logs what it is asked, and an ad loads at once.
namespace StartApp
{
    public static class StartAppWrapper
    {
        public enum BannerPosition { BOTTOM, TOP }
        public enum BannerType { STANDARD, AUTOMATIC }

        public static bool is_ready;

        public static void addBanner(BannerType type, BannerPosition position) =>
            UnityEngine.Debug.Log("StartApp: " + type + " banner added at the " + position);

        public static void loadAd()
        {
            UnityEngine.Debug.Log("StartApp: ad loaded");
            is_ready = true;
        }

        public static void showAd() => UnityEngine.Debug.Log("StartApp: ad shown");
    }
}
