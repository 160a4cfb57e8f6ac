// Stand-in for GoogleMobileAds.Api: the SDK never fills an ad here; initialisation, interstitials made, loads and shows are recorded in public static lists (cleared on EngineHost.OnReset).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>App ids passed to Initialize, in order.</summary>
        public static readonly List<string> InitializedAppIds = new List<string>();

        public static void Initialize(string appId) { AdRecords.Hook(); InitializedAppIds.Add(appId); }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        /// <summary>Every interstitial made, in order.</summary>
        public static readonly List<InterstitialAd> Created = new List<InterstitialAd>();
        /// <summary>Ad unit ids of every LoadAd call, in order.</summary>
        public static readonly List<string> LoadRequests = new List<string>();
        /// <summary>Ad unit ids of every Show call, in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        public readonly string AdUnitId;

        // Declared as the SDK does; no fill ever arrives, so they are never raised here.
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            AdRecords.Hook();
            AdUnitId = adUnitId;
            Created.Add(this);
        }

        /// <summary>Records the request; no ad is ever loaded.</summary>
        public void LoadAd(AdRequest request) => LoadRequests.Add(AdUnitId);

        public void Show() => Shown.Add(AdUnitId);

        public void Destroy() { }
    }

    internal static class AdRecords
    {
        // Hooked on every use, so a host that clears its events cannot lose the hook.
        internal static void Hook() { EngineHost.OnReset -= Clear; EngineHost.OnReset += Clear; }

        static void Clear()
        {
            MobileAds.InitializedAppIds.Clear();
            InterstitialAd.Created.Clear();
            InterstitialAd.LoadRequests.Clear();
            InterstitialAd.Shown.Clear();
        }
    }
}
