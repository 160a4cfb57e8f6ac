// Stand-in for UnityEngine.Advertisements (Unity Ads, the "other network"): no ad is ever shown; each Show request is recorded and answered Failed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    // Stand-in record of one Show call.
    public class ShowRequest
    {
        public string placementId;   // null: the default placement
        public ShowOptions options;
        public float time;           // Time.unscaledTime of the call
    }

    public static class Advertisement
    {
        static Advertisement() { EngineHost.OnReset += () => { shows.Clear(); isInitialized = false; testMode = false; gameId = null; }; }

        // Stand-in record: every Show request, oldest first (cleared by EngineHost.Reset).
        public static readonly List<ShowRequest> shows = new List<ShowRequest>();
        public static bool isInitialized { get; private set; }
        public static bool isSupported => true;
        public static bool testMode { get; private set; }
        public static string gameId { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            Advertisement.gameId = gameId; Advertisement.testMode = testMode; isInitialized = true;
        }
        // No ad ever fills here.
        public static bool IsReady() => false;
        public static bool IsReady(string placementId) => false;

        public static void Show() => Show(null, null);
        public static void Show(ShowOptions showOptions) => Show(null, showOptions);
        public static void Show(string placementId) => Show(placementId, null);
        public static void Show(string placementId, ShowOptions showOptions)
        {
            shows.Add(new ShowRequest { placementId = placementId, options = showOptions, time = Time.unscaledTime });
            showOptions?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
