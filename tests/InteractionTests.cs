/*
 * Builds a floor and drives the player through EngineHost's key and button state to check
 * interaction, the destruction screen, the screen fade, HUD toggling, the demo notice and the
 * debug keys. Press and Attack hold an input for one step and release it for one more, so each
 * counts as a single press. Interactable builds an object inactive, sets its components' fields,
 * then activates it, so the components start with those fields already in place. The counts array
 * holds the interaction, in-range and out-of-range event totals, in that order.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Interaction, destruction screen, screen fade, HUD hiding, demo notice; debug keys.
/// </summary>
public class InteractionTests : GameTest
{
    /// <summary>
    /// Records which destruction screen answers arrived, and in what order.
    /// </summary>
    class Listener : IListenToDestructionScreen
    {
        public List<string> calls = new List<string>();
        public void OnAccept() => calls.Add("Accept");
        public void OnDecline() => calls.Add("Decline");
    }

    class RoomEvents : MonoBehaviour, IReactToRoom
    {
        /// <summary>
        /// Static and shared across instances, so the test that reads it resets it first.
        /// </summary>
        public static int entered;
        public void OnRoomLoaded(Room _room, System.Random _rnd) { }
        public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
        {
            if (_event == ERoomEvent.Entered && _type == RoomType.Start) entered++;
        }
    }

    static Player Floor(string _seed, int _floor)
    {
        Player _player = Program.BuildFloor(_seed, _floor);
        Assert.True(_player != null, string.Join("\n", EngineHost.Exceptions));
        return _player;
    }

    static void Press(KeyCode _key)
    {
        // Held for one step and released for one more, so the key reads as down exactly once.
        EngineHost.SetKey(_key, true);
        EngineHost.Step();
        EngineHost.SetKey(_key, false);
        EngineHost.Step();
    }

    static void Attack()
    {
        EngineHost.SetButton("Attack", true);
        EngineHost.Step();
        EngineHost.SetButton("Attack", false);
        EngineHost.Step();
    }

    /// <summary>
    /// A scene object as a level would hold it: a trigger with InteractionBase and OutlineGlow over
    /// a model, and an InteractionAction child counting its events.
    /// </summary>
    static InteractionBase Interactable(Vector3 _position, int[] _counts)
    {
        var _root = new GameObject("Altar");
        // A GameObject created inactive does not run Awake or OnEnable on its added components
        // until SetActive(true), by which time the renderers and events are set.
        _root.SetActive(false);
        _root.transform.position = _position;
        var _trigger = _root.AddComponent<BoxCollider>();
        _trigger.isTrigger = true;
        var _model = new GameObject("Model");
        _model.transform.SetParent(_root.transform);
        var _glow = _root.AddComponent<InteractionEffect_OutlineGlow>();
        DungeonScenes.Set(_glow, "renderers", new[] { _model.AddComponent<MeshRenderer>() });
        var _child = new GameObject("Action");
        _child.transform.SetParent(_root.transform);
        var _action = _child.AddComponent<InteractionAction>();
        string[] _events = { "OnInteraction", "OnInInteractionRange", "OnOutInteractionRange" };
        for (int i = 0; i < 3; i++)
        {
            // C# for loops share one variable across iterations. Without this copy, every listener
            // would use the final i of 3 and write past the end of the array.
            int k = i;
            var _event = new UnityEvent();
            _event.AddListener(() => _counts[k]++);
            DungeonScenes.Set(_action, _events[i], _event);
        }
        _root.SetActive(true);
        return _root.GetComponent<InteractionBase>();
    }

    [Fact]
    public void InteractionOutlinesAndScreensFadeHideAndNotify()
    {
        Player _player = Floor("INTERACT", 1);
        var _counts = new int[3];
        // Starts 3 units away, outside interaction range, so no event fires yet.
        InteractionBase _altar = Interactable(_player.transform.position + new Vector3(3, 0, 0), _counts);
        MeshRenderer _renderer = _altar.GetComponentInChildren<MeshRenderer>();
        Material _start = _renderer.material;
        EngineHost.Step();
        Assert.Equal(new[] { 0, 0, 0 }, _counts);

        _altar.transform.position = _player.transform.position;
        EngineHost.StepSeconds(0.5f);
        // Moving onto the player fires only the in-range event.
        Assert.Equal(new[] { 0, 1, 0 }, _counts);
        Material _outline = _renderer.material;
        // In range, the renderer gets a new material that uses the outline shader, with a set
        // width, a glow factor between 1 and 1.2 and a red channel of at least 0.5.
        Assert.NotSame(_start, _outline);
        Assert.Same(AppBase.Assets.outlineShader, _outline.shader);
        Assert.Equal(0.07f, _outline.GetFloat("_ASEOutlineWidth"));
        float _glow = _outline.GetFloat("_MultiplyTex");
        Assert.InRange(_glow, 1f, 1.2f);
        Assert.True(_outline.GetColor("_ASEOutlineColor").r >= 0.5f);

        // Attack in range interacts instead of swinging.
        Attack();
        Assert.Equal(new[] { 1, 1, 0 }, _counts);
        Assert.False(_player.IsAttacking);

        // Moving 5 units off fires out-of-range and gives the renderer back its original material.
        _altar.transform.position += new Vector3(5, 0, 0);
        EngineHost.Step();
        Assert.Equal(new[] { 1, 1, 1 }, _counts);
        Assert.Same(_start, _renderer.material);

        // Disabled: out of range once, then no interaction or range events any more.
        _altar.transform.position = _player.transform.position;
        EngineHost.Step();
        // Disabled while in range, it reports out-of-range once. After that, attacking and moving
        // in and out of range leave every count unchanged.
        _altar.DisableInteractability();
        Assert.Equal(new[] { 1, 2, 2 }, _counts);
        Attack();
        _altar.transform.position += new Vector3(5, 0, 0);
        EngineHost.Step();
        _altar.transform.position = _player.transform.position;
        EngineHost.Step();
        Assert.Equal(new[] { 1, 2, 2 }, _counts);

        // Destruction screen from its shipped view.
        UI_DestructionScreen _screen = UI_DestructionScreen.Instance;
        // Instance returns the same screen on every read.
        Assert.Same(_screen, UI_DestructionScreen.Instance);
        var _listener = new Listener();
        Button[] _buttons = { _screen.transform.Find("Panel/ButtonYes").GetComponent<Button>(), _screen.transform.Find("Panel/ButtonNo").GetComponent<Button>() };
        foreach (Button _button in _buttons)
        {
            // Each pass reopens the screen with its text and listener and presses one button,
            // which closes it. Yes comes first, then No.
            _screen.Configure("Break the pot?", _listener);
            Assert.True(_screen.gameObject.activeSelf);
            Assert.Equal("Break the pot?", _screen.GetComponentInChildren<TextMeshProUGUI>().text);
            _button.onClick.Invoke();
            Assert.False(_screen.gameObject.activeSelf);
        }
        Assert.Equal(new[] { "Accept", "Decline" }, _listener.calls);

        // The player's screen fade: Display ends opaque and shown, Fade ends clear and hidden.
        ScreenFadeManager _fade = ScreenFadeManager.Instance;
        Image _image = _fade.GetComponent<Image>();
        // Display ends with alpha 1 and the image enabled. Fade ends with alpha 0 and the image
        // disabled.
        _fade.Display(0.3f);
        EngineHost.StepSeconds(0.5f);
        Assert.Equal(1f, _image.color.a);
        Assert.True(_image.enabled);
        _fade.Fade(0.3f);
        EngineHost.StepSeconds(0.5f);
        Assert.Equal(0f, _image.color.a);
        Assert.False(_image.enabled);

        // The gameplay HUD follows the player's activation.
        GameObject _hud = _player.transform.Find("HUD/Gameplay").gameObject;
        // The gameplay HUD follows the Player component's enabled state.
        _player.enabled = false;
        Assert.False(_hud.activeSelf);
        _player.enabled = true;
        Assert.True(_hud.activeSelf);

        // The demo notice shows once on floor 1, never again.
        Assert.True(new GameObject("Demo", typeof(DemoNotification)).activeSelf);
        Assert.False(new GameObject("Demo", typeof(DemoNotification)).activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void DebugKeysKillWarpGiveHurtTimeAndReload()
    {
        // The static counter would otherwise carry over from earlier tests.
        RoomEvents.entered = 0;
        DungeonScenes.RoomContent = _room =>
        {
            var _recorder = new GameObject("Recorder");
            _recorder.transform.SetParent(_room.transform.GetChild(1));
            _recorder.AddComponent<RoomEvents>();
        };
        Player _player = Floor("DEBUGKEY", 0);
        // The debug tools are a developer's addition to the player, not part of the shipped prefab.
        _player.gameObject.AddComponent<GameplayDebugTools>();
        // One step lets the added debug tools start before any key is pressed.
        EngineHost.Step();
        var _module = Module<Module_PlayerProgression>();

        GameObject _enemy = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Enemies/Skully"), _player.transform.position + new Vector3(2, 0, 0), Quaternion.identity);
        // Key 1 kills the Skully placed 2 units from the player within 1.2 s.
        Press(KeyCode.Alpha1);
        EngineHost.StepSeconds(1.2f);
        Assert.Equal(0f, _enemy.GetComponent<Stats>().MinHP);

        int _entered = RoomEvents.entered;
        Press(KeyCode.Alpha2);
        EngineHost.StepSeconds(0.2f);
        // Key 2 makes the start room report Entered again.
        Assert.True(RoomEvents.entered > _entered);

        Press(KeyCode.Alpha3);
        Assert.Equal(1, _module.RunPowerupCount());
        Press(KeyCode.Alpha4);
        Assert.Equal(1, _player.Inventory.Keys);
        // Holding key 5 for five 1/60 s steps gives 5 coins, one per step held.
        EngineHost.SetKey(KeyCode.Alpha5, true);
        EngineHost.StepSeconds(5 / 60f);
        EngineHost.SetKey(KeyCode.Alpha5, false);
        Assert.Equal(5, _player.Inventory.Coins);
        float _hp = _player.Stats.MinHP;
        Press(KeyCode.Alpha9);
        // Key 9 costs the player 1 HP.
        Assert.Equal(_hp - 1f, _player.Stats.MinHP);
        Press(KeyCode.Plus);
        // Plus raises the time scale to 1.05 and minus brings it back to 1, both checked to 3
        // decimals.
        Assert.Equal(1.05f, Time.timeScale, 3);
        Press(KeyCode.Minus);
        Assert.Equal(1f, Time.timeScale, 3);

        float _z = _player.transform.position.z;
        Press(KeyCode.Alpha6);
        EngineHost.StepSeconds(2f);
        // Key 6 moves the player 1 unit along z within 2 s, checked to 1 decimal.
        Assert.Equal(_z + 1f, _player.transform.position.z, 1);

        Room _boss = System.Array.Find(Object.FindObjectsOfType<Room>(), r => r.roomType == RoomType.Boss);
        Press(KeyCode.Alpha8);
        // Key 8 puts the player at the boss room's x and z.
        Assert.Equal(_boss.transform.position.x, _player.transform.position.x, 1);
        Assert.Equal(_boss.transform.position.z, _player.transform.position.z, 1);

        Press(KeyCode.Backspace);
        // Backspace advances the dungeon to floor 1, and a new Player object must appear within
        // 3000 steps.
        Assert.Equal(1, Module<Module_Dungeon>().Floor);
        Assert.True(EngineHost.StepUntil(() => Object.FindObjectOfType<Player>() is Player p && p != _player, 3000));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ANewFadeCancelsTheRunningOne()
    {
        var _object = new GameObject("Fade");
        Image _image = _object.AddComponent<Image>();
        ScreenFadeManager _fade = _object.AddComponent<ScreenFadeManager>();
        // Instance is set as soon as the component is added.
        Assert.Same(_fade, ScreenFadeManager.Instance);

        // Display midway through the scene's opening fade: the fade-out no longer hides the image.
        EngineHost.StepSeconds(1f);
        // The scene's opening fade is still running after 1 s. The Display started now must end
        // opaque and enabled.
        _fade.Display(0.5f);
        EngineHost.StepSeconds(2f);
        Assert.Equal(1f, _image.color.a);
        Assert.True(_image.enabled);

        // Fade midway through a Display: it ends clear, not pulled back to opaque.
        _fade.Display(1f);
        EngineHost.StepSeconds(0.3f);
        // Fade starts 0.3 s into a 1 s Display and must win: it ends clear and disabled.
        _fade.Fade(0.5f);
        EngineHost.StepSeconds(1.5f);
        Assert.Equal(0f, _image.color.a);
        Assert.False(_image.enabled);

        // On an inactive object it only snaps opaque.
        _object.SetActive(false);
        _fade.Fade(0.5f);
        EngineHost.StepSeconds(1f);
        // On the inactive object, Fade leaves the image opaque and enabled, with no exception
        // recorded.
        Assert.Equal(1f, _image.color.a);
        Assert.True(_image.enabled);
        Assert.Empty(EngineHost.Exceptions);
    }
}
