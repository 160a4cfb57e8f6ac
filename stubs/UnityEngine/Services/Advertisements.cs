// Stand-in for UnityEngine.Advertisements (Unity Ads, the "other network"): no ad is ever shown; each Show request is recorded and answered Failed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    // Stand-in record of one Show call.
    public class ShowRequest { }

    public static class Advertisement
    {
        static Advertisement() { EngineHost.OnReset += () => shows.Clear(); }

        // Stand-in record: every Show request, oldest first (cleared by EngineHost.Reset).
        public static readonly List<ShowRequest> shows = new List<ShowRequest>();

        public static void Show(ShowOptions showOptions)
        {
            shows.Add(new ShowRequest());
            showOptions?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
