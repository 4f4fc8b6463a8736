// Stand-in for Unity Ads: not the ad network. It plays no video: Show logs it and reports it finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static string gameId;

        public static void Initialize(string gameId)
        {
            Advertisement.gameId = gameId;
            Debug.Log("Unity Ads: initialised with game id " + gameId);
        }

        public static bool IsReady() => !string.IsNullOrEmpty(gameId);

        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("Unity Ads: video shown");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
