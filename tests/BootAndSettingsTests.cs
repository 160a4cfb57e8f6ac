/*
 * Drives boot, the start menu, the dungeon module and the settings module through a simulated
 * engine host. Reboot resets the host, writes chosen PlayerPrefs strings and boots the game
 * assembly, so a save can be carried into a fresh boot. Scenes are built by callbacks registered
 * under a name, which run when LoadScene loads that scene, and time advances through the host's
 * Step calls. All four tests end by asserting that the host recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Cinemachine;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Boot and modules, the start menu, dungeon run control and settings.
/// </summary>
public class BootAndSettingsTests : GameTest
{
    /// <summary>
    /// Records each settings callback as a name and a value, in call order, so one list checks both
    /// which notifications came and their sequence.
    /// </summary>
    class Listener : IListenToSettings
    {
        public readonly List<string> heard = new List<string>();
        public void OnTextureResolutionChanged(int _option) => heard.Add("texture " + _option);
        public void OnAntiAliasingChanged(int _option) => heard.Add("aa " + _option);
        public void OnScreenResolutionChanged(int _resolution) => heard.Add("screen " + _resolution);
        public void OnShowFPS(bool _set) => heard.Add("fps " + _set);
    }

    /// <summary>
    /// Looks the field up on the static type T, public or not. Type.GetField skips private fields
    /// declared on a base class, and a name it cannot find gives null, so SetValue then throws.
    /// </summary>
    static T Set<T>(T _target, string _field, object _value)
    {
        typeof(T).GetField(_field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(_target, _value);
        return _target;
    }

    /// <summary>A new boot (the app started again) that keeps the given saved PlayerPrefs strings.</summary>
    static void Reboot(params (string key, string value)[] _prefs)
    {
        // Arguments are evaluated first, so callers that pass PlayerPrefs.GetString carry the old
        // value across the reset. The prefs are written after Reset and before Boot.
        EngineHost.Reset();
        foreach (var (_key, _value) in _prefs) PlayerPrefs.SetString(_key, _value);
        EngineHost.Boot(typeof(Player).Assembly);
        DungeonScenes.Register();
    }

    static string Scene() => SceneManager.GetActiveScene().name;

    static void LoadScene(string _name)
    {
        SceneManager.LoadScene(_name);
        EngineHost.Step();
    }

    [Fact]
    public void BootLoadsEveryModuleReadsTheSaveAndRelaysSceneChanges()
    {
        // The saved progression has 12 gold, 7 exp and the first run done. The saved settings pick
        // anti-aliasing option 2 and texture option 1, which the asserts below expect as 4 samples
        // and a texture limit of 1.
        Reboot(("PlayerProgression", "{\"gold\":12,\"exp\":7,\"skinIndex\":1,\"unlockedSkinIndexes\":[1],\"hadFirstRun\":true}"),
            ("Masked_Settings", "{\"antiAliasing\":2,\"textureResolution\":1,\"screenResolutionScaling\":0,\"displayFPS\":true}"));

        foreach (string _file in Directory.GetFiles(Path.Combine(EngineHost.ResourcesRoot, "Modules"), "*.json"))
        {
            Type _type = typeof(Player).Assembly.GetType(Path.GetFileNameWithoutExtension(_file));
            // GetModule is generic, and the module type is known only from the file name at run
            // time, hence MakeGenericMethod. A null module fails with the type's name as the
            // message.
            object _module = typeof(ModuleManager).GetMethod("GetModule").MakeGenericMethod(_type).Invoke(ModuleManager.instance, null);
            Assert.True(_module != null, _type.Name);
        }

        var _progression = Module<Module_PlayerProgression>();
        Assert.Equal(12, _progression.GetGold());
        Assert.Equal(7, _progression.GetExp());
        Assert.True(_progression.HadFirstRun());
        Assert.Equal(4, QualitySettings.antiAliasing);
        Assert.Equal(1, QualitySettings.masterTextureLimit);
        // Sound made its five sources on a kept object.
        Assert.Equal(5, UnityEngine.Object.FindObjectOfType<AudioListener>().GetComponents<AudioSource>().Length);

        _progression.OnCoinCountChange(0, 3);
        _progression.OnExpCountChange(0, 2);
        Assert.Equal(3, _progression.RunGold);
        // Loading the hub banks the run: the 3 run gold plus the saved 12 gives 15, and both run
        // counters go back to 0.
        LoadScene("Hub2");
        Assert.Equal("Hub2", Scene());
        Assert.Equal(0, _progression.RunGold);
        Assert.Equal(0, _progression.RunExp);
        Assert.Equal(15, _progression.GetGold());
        Assert.Empty(EngineHost.Exceptions);
    }

    static (StartMenu menu, Image fade, Animator animator) BuildStartMenu()
    {
        StartMenu _menu = null;
        Image _fade = null;
        Animator _animator = null;
        // The locals are assigned inside this callback, so they stay null until LoadScene runs it.
        EngineHost.RegisterScene("StartMenu", () =>
        {
            _fade = new GameObject("Fade").AddComponent<Image>();
            _fade.color = new Color(0f, 0f, 0f, 0f);
            _fade.enabled = false;
            _animator = new GameObject("Character").AddComponent<Animator>();
            _menu = new GameObject("Menu").AddComponent<StartMenu>();
            Set(_menu, "image", _fade);
            Set(_menu, "characterAnimator", _animator);
        });
        LoadScene("StartMenu");
        return (_menu, _fade, _animator);
    }

    [Fact]
    public void StartMenuSetsUpThenFirstRunLoadsTheFirstDungeonAndLaterRunsTheHub()
    {
        // Set before the menu loads, so the menu's setup finds sound muted and sets the volume to
        // 0.
        PlayerPrefs.SetInt("Masked_SoundMuted", 1);
        var (_menu, _fade, _animator) = BuildStartMenu();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(-1, Screen.sleepTimeout);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Contains("YOUR_ADMOB_APP_ID", MobileAds.InitializedAppIds);
        // The mute button flips the saved state back.
        _menu.gameObject.AddComponent<UI_MuteSound>().ToggleSound();
        Assert.Equal((1f, 0), (AudioListener.volume, PlayerPrefs.GetInt("Masked_SoundMuted")));

        _menu.StartGame();
        Assert.True(_animator.GetBool("StartGame"));
        Assert.True(_fade.enabled);
        // At 0.75 s the fade is partway and the first run is not yet recorded; by 1.55 s the fade
        // is opaque and the first run is marked.
        EngineHost.StepSeconds(0.75f);
        Assert.InRange(_fade.color.a, 0.5f, 0.99f);
        Assert.False(Module<Module_PlayerProgression>().HadFirstRun());
        EngineHost.StepSeconds(0.8f);
        Assert.Equal(1f, _fade.color.a);
        Assert.True(Module<Module_PlayerProgression>().HadFirstRun());
        Assert.True(EngineHost.StepUntil(() => Scene() == "Dungeon_Crypt", 60));
        Assert.Equal(0, Module<Module_Dungeon>().Floor);
        Assert.Equal(0, Module<Module_Dungeon>().DungeonID);

        // Only the progression save, now past its first run, is kept. With Hub2 as a build scene,
        // the same StartGame now ends in the hub.
        Reboot(("PlayerProgression", PlayerPrefs.GetString("PlayerProgression")));
        EngineHost.SetBuildScenes("StartMenu", "Hub2");
        BuildStartMenu().menu.StartGame();
        Assert.True(EngineHost.StepUntil(() => Scene() == "Hub2", 200));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void DungeonModuleLoadsNextRestartsExitsAndSeeds()
    {
        var _dungeon = Module<Module_Dungeon>();
        // The arguments map to dungeon id, floor, monster multiplier, monster level and seed, as
        // the tuple below reads them back. Dungeon_Depths loads between 0.45 and 0.55 s later.
        _dungeon.LoadDungeon(new Module_Dungeon.DungeonConfiguration(1, 2, 3, 4, "SEEDABCD"));
        Assert.Equal((1, 2, 3, 4, "SEEDABCD", "The Depths"),
            (_dungeon.DungeonID, _dungeon.Floor, _dungeon.MonsterMultiplier, _dungeon.MonsterLevel, _dungeon.Seed, _dungeon.DungeonName));
        EngineHost.StepSeconds(0.45f);
        Assert.NotEqual("Dungeon_Depths", Scene());
        EngineHost.StepSeconds(0.1f);
        Assert.Equal("Dungeon_Depths", Scene());

        _dungeon.NextDungeon();
        EngineHost.Step();
        Assert.Equal(3, _dungeon.Floor);
        Assert.Equal("Dungeon_Depths", Scene());

        // A restart clears floor, multiplier, level and seed at once, before the crypt scene
        // loads.
        _dungeon.RestartDungeon();
        Assert.Equal((0, 1, 1, ""), (_dungeon.Floor, _dungeon.MonsterMultiplier, _dungeon.MonsterLevel, _dungeon.Seed));
        EngineHost.StepSeconds(0.55f);
        Assert.Equal("Dungeon_Crypt", Scene());

        var _history = new Module_Dungeon.DungeonHistoryInfo { floor = 4, time = 90, goldRetrieved = 11, expRetrieved = 6, seed = "SEEDABCD" };
        _dungeon.ExitDungeon(_history);
        EngineHost.StepSeconds(0.55f);
        Assert.Equal("Hub2", Scene());
        Assert.Equal(_history, _dungeon.GetDungeonHistoryInfo());

        string _seed = _dungeon.RandomizeSeed();
        Assert.Matches("^[A-Z0-9]{8}$", _seed);
        Assert.Equal(_seed, _dungeon.Seed);

        // Dungeon id 2 is out of range and throws inside LoadDungeon itself, not in a later frame.
        Assert.Throws<IndexOutOfRangeException>(() => _dungeon.LoadDungeon(new Module_Dungeon.DungeonConfiguration(2, 0, 1, 1, "")));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SettingsApplyNotifySaveAndComeBackOnTheNextBoot()
    {
        var _settings = Module<Module_GameSettings>();
        var _listener = new Listener();
        _settings.AddListener(_listener);

        _settings.SetTextureResolution(2);
        _settings.SetAntiAliasing(3);
        // Repeating the current option notifies no one, so "screen 1" is heard once; option 1
        // gives 1440 by 810.
        _settings.SetScreenResolution(1);
        _settings.SetScreenResolution(1);
        _settings.SetDisplayFPS(true);
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        Assert.Equal(8, QualitySettings.antiAliasing);
        Assert.Equal((1440, 810), (Screen.width, Screen.height));
        Assert.Equal(new[] { "texture 2", "aa 3", "screen 1", "fps True" }, _listener.heard);

        var _other = new Listener();
        // RequestUpdate pushes all four current values in its own order (screen, FPS,
        // anti-aliasing, texture), not in the setters' order.
        _settings.RequestUpdate(_other);
        Assert.Equal(new[] { "screen 1", "fps True", "aa 3", "texture 2" }, _other.heard);

        // The FPS object of a scene's camera rig follows the setting.
        GameObject _fps = null;
        EngineHost.RegisterScene("Rig", () =>
        {
            var _rig = new GameObject("Rig");
            new GameObject("Camera").AddComponent<Camera>().transform.SetParent(_rig.transform);
            _fps = new GameObject("FPS");
            _fps.SetActive(false);
            var _manager = _rig.AddComponent<CameraManager>();
            Set(_manager, "brain", _rig.AddComponent<CinemachineBrain>());
            Set(_manager, "fpsDisplayer", _fps);
        });
        LoadScene("Rig");
        EngineHost.Step();
        Assert.True(_fps.activeSelf);
        _settings.SetDisplayFPS(false);
        Assert.False(_fps.activeSelf);
        // The scene change dropped the earlier listener.
        Assert.Equal(4, _listener.heard.Count);
        // Turned back on so the saved settings hold true. In RequestUpdate's order FPS comes
        // second, hence the check of heard[1] after the reboot.
        _settings.SetDisplayFPS(true);

        Reboot(("Masked_Settings", PlayerPrefs.GetString("Masked_Settings")));
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        Assert.Equal(8, QualitySettings.antiAliasing);
        // The saved scale resizes the full-size screen at boot, and the FPS choice was saved.
        Assert.Equal((1440, 810), (Screen.width, Screen.height));
        var _reloaded = new Listener();
        Module<Module_GameSettings>().RequestUpdate(_reloaded);
        Assert.Equal("fps True", _reloaded.heard[1]);
        Assert.Empty(EngineHost.Exceptions);
    }
}
