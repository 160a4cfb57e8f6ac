/*
 * Checks what follows the player's death on a built floor: the stopped controls, the death
 * analytics event, the camera and fade sequence, and the return to Hub2 with the run's rewards. It
 * also covers the game-over menu's restart and hub buttons, and ads shown or withheld depending on
 * the no-ads purchase. Floor registers a Hub2 builder before building the floor, and that builder
 * stores the reward screen and its texts in static fields, so a test can read them once the hub
 * has loaded.
 */
using System.Linq;
using Cinemachine;
using CodeStage.AntiCheat.ObscuredTypes;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The player's death and the return to the hub; the ads on death and the no-ads purchase.
/// </summary>
public class DeathAndAdsTests : GameTest
{
    /// <summary>
    /// Static so they outlive the scene callback; each Hub2 load replaces them, so they refer to
    /// the newest hub only after a hub load.
    /// </summary>
    static UI_HubRewardScreen reward;
    static TextMeshProUGUI goldText, expText;

    /// <summary>
    /// The hub scene's reward screen, built as the scene would hold it.
    /// </summary>
    static void BuildHub()
    {
        // Built inactive so that UI_HubRewardScreen starts only after its screen, texts and canvas
        // groups are set. Each text's CanvasGroup sits on the text's own object.
        var _root = new GameObject("RewardCanvas");
        _root.SetActive(false);
        _root.AddComponent<CanvasGroup>();
        var _screen = new GameObject("Screen");
        _screen.AddComponent<RectTransform>();
        _screen.transform.SetParent(_root.transform);
        goldText = Text(_screen.transform, "Gold");
        expText = Text(_screen.transform, "Exp");
        reward = _root.AddComponent<UI_HubRewardScreen>();
        DungeonScenes.Set(reward, "rewardScreen", _screen.GetComponent<RectTransform>());
        DungeonScenes.Set(reward, "goldText", goldText);
        DungeonScenes.Set(reward, "goldCanvasGroup", goldText.GetComponent<CanvasGroup>());
        DungeonScenes.Set(reward, "expText", expText);
        DungeonScenes.Set(reward, "expCanvasGroup", expText.GetComponent<CanvasGroup>());
        _root.SetActive(true);
    }

    static TextMeshProUGUI Text(Transform _parent, string _name)
    {
        var _object = new GameObject(_name, typeof(CanvasGroup));
        _object.transform.SetParent(_parent);
        return _object.AddComponent<TextMeshProUGUI>();
    }

    static Player Floor(string _seed, int _floor)
    {
        EngineHost.RegisterScene("Hub2", BuildHub);
        Player _player = Program.BuildFloor(_seed, _floor);
        // A null player fails with every recorded host exception as the message.
        Assert.True(_player != null, string.Join("\n", EngineHost.Exceptions));
        return _player;
    }

    [Fact]
    public void DeathStopsThePlayerReportsTheRunAndReturnsToTheHubWithItsRewards()
    {
        Player _player = Floor("DEATH123", 2);
        var _progression = Module<Module_PlayerProgression>();
        _player.Inventory.AddCoin(5);
        _player.Inventory.AddExp(7);
        _player.Inventory.AddKey(1);
        CanvasGroup _hud = _player.transform.Find("HUD").GetComponent<CanvasGroup>();
        GameObject _deathCamera = _player.transform.Find("CameraRig/DeathVCam").gameObject;
        Assert.False(_deathCamera.activeSelf);
        // The run has lasted 5 min 12 s.
        var _flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        object _timer = typeof(Module_PlayerProgression).GetField("runTimer", _flags).GetValue(_progression);
        // Stopwatch counts elapsed time in ticks of Stopwatch.Frequency per second, so 312 ×
        // Frequency ticks is 312 s. That is 5.2 minutes, which the event and the history report as
        // 5.
        typeof(System.Diagnostics.Stopwatch).GetField("_elapsed", _flags).SetValue(_timer, 312 * System.Diagnostics.Stopwatch.Frequency);

        _player.Stats.Damage(100f, _player.transform.position, null);
        float _died = Time.time;

        Assert.False(Player.isAlive);
        Assert.Equal("Death", _player.Animator.lastState);
        AudioSource[] _sources = Object.FindObjectsOfType<AudioSource>();
        Assert.Contains(_sources, a => a.played.Contains(AppBase.Assets.sound_Defeat));
        Assert.Contains(_sources, a => a.clip == AppBase.Assets.defeatMusic && a.isPlaying);
        AnalyticsEventRecord _event = Analytics.events.Last(e => e.name == "PlayerDeath");
        // The event carries exactly these six keys; level is the floor, 2.
        Assert.Equal(new[] { "coins", "keys", "level", "powerups", "seed", "time" }, _event.data.Keys.OrderBy(k => k));
        Assert.Equal(5, _event.data["coins"]);
        Assert.Equal(1, _event.data["keys"]);
        Assert.Equal(2, _event.data["level"]);
        Assert.Equal("DEATH123", _event.data["seed"]);
        Assert.Equal(5, _event.data["time"]);
        Assert.True(_deathCamera.activeSelf);
        Assert.Equal(200, _deathCamera.GetComponent<CinemachineVirtualCamera>().m_Priority);
        Assert.True(CameraManager.Instance.unityCamera.GetComponent<UnityStandardAssets.CinematicEffects.TonemappingColorGrading>().enabled);
        Assert.False(_hud.interactable);
        // The dead player neither attacks nor rolls.
        foreach (string _button in new[] { "Attack", "Roll" })
        {
            // Each button is held for one frame, then released; the animator's last state staying
            // Death shows that neither input started an action.
            EngineHost.SetButton(_button, true);
            EngineHost.Step();
            EngineHost.SetButton(_button, false);
            Assert.Equal("Death", _player.Animator.lastState);
        }

        // After death, the HUD has faded out by 1.1 s. The screen fade is still short of opaque at
        // 1.95 s and opaque by 3.1 s, and Hub2 becomes active 5 to 5.6 s after death.
        EngineHost.StepSeconds(1.1f);
        Assert.Equal(0f, _hud.alpha);
        var _fade = ScreenFadeManager.Instance.GetComponent<UnityEngine.UI.Image>();
        EngineHost.StepSeconds(0.85f);
        Assert.True(_fade.color.a < 1f);
        EngineHost.StepSeconds(1.15f);
        Assert.Equal(1f, _fade.color.a);
        Assert.NotEqual("Hub2", SceneManager.GetActiveScene().name);
        Assert.True(EngineHost.StepUntil(() => SceneManager.GetActiveScene().name == "Hub2", 1000));
        Assert.InRange(Time.time - _died, 5f, 5.6f);
        EngineHost.Step();

        Module_Dungeon.DungeonHistoryInfo _history = Module<Module_Dungeon>().GetDungeonHistoryInfo();
        Assert.Equal(5, _history.goldRetrieved);
        Assert.Equal(7, _history.expRetrieved);
        Assert.Equal((2, 5), (_history.floor, _history.time));
        Assert.Equal(0, _progression.RunGold);
        // The rewards shown are the run's 5 gold and 7 exp. The texts are fully shown by 1.9 s,
        // and the screen is gone 4 s later.
        Assert.Equal("+5", goldText.text);
        Assert.Equal("+7", expText.text);
        Assert.True(reward.transform.Find("Screen").gameObject.activeSelf);
        EngineHost.StepSeconds(1.9f);
        Assert.Equal(1f, goldText.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1f, expText.GetComponent<CanvasGroup>().alpha);
        EngineHost.StepSeconds(4f);
        Assert.False(reward.transform.Find("Screen").gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void GameOverMenuRestartsOrLeavesAtOnceAndAnEmptyRunHidesTheReward()
    {
        Player _player = Floor("MENU0001", 3);
        Player_GameOverMenu _menu = _player.GetComponentInChildren<Player_GameOverMenu>();
        float _start = Time.time;
        // Restart works from a paused game and sets the time scale back to 1.
        Time.timeScale = 0f;
        _menu.Restart();
        Assert.Equal(1f, Time.timeScale);
        // A restart builds a new player within 0.4 to 0.7 s and returns to floor 0 of
        // Dungeon_Crypt, though the run was on floor 3.
        Assert.True(EngineHost.StepUntil(() => Object.FindObjectOfType<Player>() != _player, 600));
        Assert.InRange(Time.time - _start, 0.4f, 0.7f);
        Assert.Equal(0, Module<Module_Dungeon>().Floor);
        Assert.Equal("Dungeon_Crypt", SceneManager.GetActiveScene().name);

        EngineHost.StepSeconds(0.5f);
        // The menu is fetched again from the restarted floor, since the old player was replaced.
        _menu = Object.FindObjectOfType<Player_GameOverMenu>();
        _start = Time.time;
        _menu.LoadHub();
        Assert.True(EngineHost.StepUntil(() => SceneManager.GetActiveScene().name == "Hub2", 600));
        Assert.InRange(Time.time - _start, 0.4f, 0.7f);
        EngineHost.Step();
        // No gold was gathered, so the text reads +0 and the reward screen is not shown.
        Assert.Equal("+0", goldText.text);
        Assert.False(reward.transform.Find("Screen").gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// One frame lets the new player's startup run, including the ad requests checked below.
    /// </summary>
    static Player Spawn()
    {
        var _player = Object.Instantiate(AppBase.Assets.prefabPlayer).GetComponent<Player>();
        EngineHost.Step();
        return _player;
    }

    [Fact]
    public void UnpaidPlayerGetsAnInterstitialRequestAndTheOtherNetworksAdOnDeath()
    {
        Player _player = Spawn();
        Assert.False(ObscuredPrefs.GetBool("IAPnoads"));
        Assert.Contains("Requesting ads", EngineHost.Logs);
        Assert.Equal(new[] { "ca-app-pub-3940256099942544/1033173712" }, InterstitialAd.LoadRequests);

        _player.Stats.Damage(100f, _player.transform.position, null);
        // The death ad is shown through Advertisement, not through the loaded interstitial,
        // between 1.3 and 1.5 s after death.
        EngineHost.StepSeconds(1.3f);
        Assert.Empty(Advertisement.shows);
        EngineHost.StepSeconds(0.2f);
        Assert.Single(Advertisement.shows);
        Assert.Empty(InterstitialAd.Shown);
    }

    [Fact]
    public void PaidNoAdsPurchaseSetsTheFlagHidesTheStoreTabAndRemovesTheAds()
    {
        var _tab = new GameObject("IAPTab").AddComponent<UITab_IAP>();
        Player _player = Spawn();
        // An unpaid purchase attempt changes nothing. Once the product is marked paid, the same
        // call sets the IAPnoads flag and hides the open tab.
        StoreStandIn.controller.InitiatePurchase("noads_aa");
        Assert.False(ObscuredPrefs.GetBool("IAPnoads"));
        Assert.True(_tab.gameObject.activeSelf);

        StoreStandIn.SetPaid("noads_aa");
        StoreStandIn.controller.InitiatePurchase("noads_aa");
        Assert.True(ObscuredPrefs.GetBool("IAPnoads"));
        Assert.False(_tab.gameObject.activeSelf);
        _player.Stats.Damage(100f, _player.transform.position, null);
        EngineHost.StepSeconds(2f);
        Assert.Empty(Advertisement.shows);

        Object.Destroy(_player.gameObject);
        _player = Spawn();
        // A player spawned after the purchase has no death-ad component and creates no
        // interstitial, so the first spawn's remains the only one. A tab opened later hides itself
        // after a frame.
        Assert.Null(_player.GetComponent<Player_PlayAdOnDeath>());
        Assert.Single(InterstitialAd.Created);
        var _laterTab = new GameObject("IAPTab").AddComponent<UITab_IAP>();
        EngineHost.Step();
        Assert.False(_laterTab.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }
}
