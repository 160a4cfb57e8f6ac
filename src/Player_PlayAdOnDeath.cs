/*
 * Shows an ad after the player dies unless the "IAPnoads" preference is set. Start asks the
 * remove-ads module whether ads were removed. If they were not, it creates and loads a Google
 * Mobile Ads interstitial and prepares Unity Ads show options. On death it waits briefly, then
 * shows the interstitial if it loaded and a Unity Ads ad otherwise.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Analytics;

public class Player_PlayAdOnDeath : AppBase, IDamageable
{
    private InterstitialAd interstitial;
    private ShowOptions showOptions;
    private bool adLoaded = false;

    [SerializeField]
    private bool testMode = true;

    private void Start()
    {
        if(!ObscuredPrefs.GetBool("IAPnoads"))
        {
            Module_RemoveAdPurchase removeAdModule = GetModule<Module_RemoveAdPurchase>();
            // Ad setup only happens inside this callback, so interstitial stays null until the
            // module reports that ads were not removed.
            removeAdModule.Init((bool hasRemovedAds) => 
            {
                if(!hasRemovedAds)
                {
					Debug.Log("Requesting ads");
                    // Initialize an InterstitialAd.
                    RequestInterstitial();

                    // Create an empty ad request.
                    AdRequest request = new AdRequest.Builder().Build();

                    // Load the interstitial with the request.
                    interstitial.LoadAd(request);

                    showOptions = new ShowOptions{
                        resultCallback = HandleShowResult
                    };
                }
            });
        }
        else
        {
            // With the preference already set, the component removes itself and no ad is
            // requested.
            Destroy (this);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
    }

    public void RequestInterstitial()
    {
        string adUnitId = string.Empty;

        // testMode picks which of the two fixed ad unit ids is used.
        if(!testMode)
        {
            adUnitId = "YOUR_AD_UNIT_ID";
        }
        else
        {
            adUnitId = "ca-app-pub-3940256099942544/1033173712";
        }

        interstitial = new InterstitialAd (adUnitId);
        interstitial.OnAdLoaded += HandleOnAdLoaded;
        interstitial.OnAdClosed += HandleOnAdClosed;
        interstitial.OnAdLeavingApplication += HandleOnAdLeftApplication;
    }

    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        print ("HandleAdLoaded event received");
        // Marks the interstitial as ready; until then, death falls back to Unity Ads.
        adLoaded = true;
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        // The interstitial is released after it closes and is not reloaded here.
        interstitial.Destroy();
    }

    public void HandleOnAdLeftApplication(object sender, System.EventArgs args)
    {
        Analytics.CustomEvent ("LeaveOnAd");
    }

    public void OnDamaged(DamageInfo _damageInfo) { }

    public void OnDeath() 
    {
        // Needs the interstitial created in Start, which exists only if ads were not removed.
        if(interstitial != null && !ObscuredPrefs.GetBool("IAPnoads"))
        {
            StartCoroutine (DisplayAdCoroutine()); 
        }
    }

    private IEnumerator DisplayAdCoroutine()
    {
        yield return new WaitForSeconds (1.4f);

        // Checked again after the 1.4 s delay, so a purchase saved in the meantime suppresses the
        // ad.
        if(!ObscuredPrefs.GetBool("IAPnoads"))
        {
            if(adLoaded)
            {
                interstitial.Show();
            }
            else
            {
                Advertisement.Show(showOptions);
            }
        }
    }

    public void OnDestroy()
    {
        // Releases the interstitial when the component goes away.
        if(interstitial != null)
        {
            interstitial.Destroy();
        }
    }
}
