/*
 * Tests the hub's upgrade book and skin customizer, which are built from plain GameObjects with
 * their private fields wired through DungeonScenes.Set. The tests drive them the way a user would:
 * the player walks into a trigger, Interact pulses Attack and Click presses buttons. The results
 * are read from Module_PlayerProgression and the TextMeshPro texts. One test saves the progression
 * string, resets and reboots the engine, then checks what comes back. Another checks that skins
 * can only be bought after the no-ads purchase is marked paid. The last checks that gold and exp
 * text listeners keep working after earlier ones were destroyed.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Progression kept across boots and the upgrade book; the skin customizer.
public class ProgressionTests : GameTest
{
    static Player Spawn()
    {
        var _player = Object.Instantiate(AppBase.Assets.prefabPlayer).GetComponent<Player>();
        EngineHost.Step();
        return _player;
    }

    /// <summary>
    /// Returns the component if one of the passed types created it, else adds it.
    /// Ui&lt;Transform&gt; yields the transform every GameObject has, and a null parent leaves the
    /// object at the scene root.
    /// </summary>
    static T Ui<T>(Transform _parent, string _name, params System.Type[] _with) where T : Component
    {
        var _object = new GameObject(_name, _with);
        _object.transform.SetParent(_parent);
        return _object.GetComponent<T>() ?? _object.AddComponent<T>();
    }

    // What a user's click does: nothing on a hidden or non-interactable button.
    static void Click(Button _button)
    {
        if (_button.gameObject.activeInHierarchy && _button.interactable) _button.onClick.Invoke();
    }

    static void Interact()
    {
        // The leading Step lets a just-moved player enter the trigger before Attack is pressed and
        // released.
        EngineHost.Step();
        EngineHost.SetButton("Attack", true);
        EngineHost.Step();
        EngineHost.SetButton("Attack", false);
    }

    // The hub's upgrade book: a trigger with InteractionBase over the hidden menu, its texts,
    // purchase button and one button per shipped upgrade.
    static UpgradeBook_Menu BuildBook(Vector3 _position)
    {
        var _book = new GameObject("Book");
        // Built inactive so the components' Awake and OnEnable wait until the SetActive(true) at
        // the end, by which time every field is wired.
        _book.SetActive(false);
        _book.transform.position = _position;
        _book.AddComponent<BoxCollider>().isTrigger = true;
        _book.AddComponent<InteractionBase>();
        var _panel = Ui<Transform>(_book.transform, "Menu").gameObject;
        _panel.SetActive(false);
        var _menu = _panel.AddComponent<UpgradeBook_Menu>();
        var _buy = Ui<Button>(_panel.transform, "Buy", typeof(Button), typeof(CanvasGroup));
        DungeonScenes.Set(_menu, "purchaseButton", _buy);
        DungeonScenes.Set(_menu, "purchaseButtonSprite", Ui<Image>(_buy.transform, "Icon"));
        // Each text is named after the field it fills, so Text(_menu, "upgradeTitle") finds it by
        // that name.
        foreach (string _field in new[] { "upgradeTitle", "upgradeDescription", "upgradeStatistics", "purchaseButtonTextAmount", "purchaseButtonText" })
        {
            DungeonScenes.Set(_menu, _field, Ui<TextMeshProUGUI>(_panel.transform, _field));
        }
        // Buttons are named "Button_" plus the asset name, which the test uses to find them. The
        // index 1 upgrade becomes the current button, and the menu opens on it.
        foreach (Upgrade_Data _data in Resources.LoadAll<Upgrade_Data>("Data/Upgrades").OrderBy(d => d.GetIndex()))
        {
            var _button = Ui<UpgradeBook_UpgradeButton>(_panel.transform, "Button_" + _data.name, typeof(Button), typeof(CanvasGroup));
            DungeonScenes.Set(_button, "upgradeData", _data);
            DungeonScenes.Set(_button, "textSkillLevel", Ui<TextMeshProUGUI>(_button.transform, "Level"));
            if (_data.GetIndex() == 1) DungeonScenes.Set(_menu, "currentUpgradeButton", _button);
        }
        _book.SetActive(true);
        return _menu;
    }

    static string Text(Component _root, string _path) => _root.transform.Find(_path).GetComponent<TextMeshProUGUI>().text;
    static Button Button(Component _root, string _path) => _root.transform.Find(_path).GetComponent<Button>();

    [Fact]
    public void UpgradeBookSellsLevelsAndProgressionSurvivesAReboot()
    {
        var _progression = Module<Module_PlayerProgression>();
        var _stabAction = Resources.Load<PlayerActionBase>("Data/Actions/Action_SwordStab");
        Player _player = Spawn();
        UpgradeBook_Menu _menu = BuildBook(new Vector3(4f, 0f, 0f));
        Text _goldText = Ui<Text>(null, "Gold"), _expText = Ui<Text>(null, "Exp");
        _progression.AddTextListenerGold(_goldText);
        _progression.AddTextListenerExp(_expText);
        _player.Inventory.AddExp(120);

        _player.transform.position = new Vector3(4f, 0f, 0f);
        Interact();
        // The book is at x = 4, the player's spot, so this interaction opens the menu.
        Assert.True(_menu.gameObject.activeSelf);
        EngineHost.SetAxis("Horizontal", 1f);
        EngineHost.StepSeconds(0.3f);
        EngineHost.SetAxis("Horizontal", 0f);
        // Half a second of stick input leaves the player at x = 4, so walking is held while the
        // menu is open.
        Assert.Equal(4f, _player.transform.position.x, 2);

        Assert.Equal("Vitality", Text(_menu, "upgradeTitle"));
        Assert.Equal("Start every run with more health.", Text(_menu, "upgradeDescription"));
        Assert.Equal("Current: 0 HP \nUpgrade: 1 HP \nLevel: 0/3", Text(_menu, "upgradeStatistics"));
        Assert.Equal("50", Text(_menu, "purchaseButtonTextAmount"));
        Button _buy = Button(_menu, "Buy");
        Assert.True(_buy.interactable);
        Click(_buy);
        // Level 1 costs 50: 120 - 50 = 70 exp left, and the listener text follows.
        Assert.Equal(70, _progression.GetExp());
        Assert.Equal("70", _expText.text);
        Assert.Equal(4f, _player.Stats.MaxHP);
        Assert.Equal("Current: 1 HP \nUpgrade: 2 HP \nLevel: 1/3", Text(_menu, "upgradeStatistics"));
        Assert.Equal("1/3", Text(_menu, "Button_Upgrade_Vitality/Level"));
        Assert.Equal("100", Text(_menu, "purchaseButtonTextAmount"));
        // The next level costs 100 but only 70 exp is left, so the button is off and the Click
        // below changes nothing.
        Assert.False(_buy.interactable);
        Click(_buy);
        Assert.Equal(70, _progression.GetExp());

        _player.Inventory.AddCoin(150);
        Click(Button(_menu, "Button_Upgrade_PiercingStab"));
        Assert.Equal("Piercing Stab", Text(_menu, "upgradeTitle"));
        Click(_buy);
        // Piercing Stab takes all 150 coins. Once bought, its purchase button is hidden and the
        // player's stab action is swapped.
        Assert.Equal(0, _progression.GetGold());
        Assert.Equal("0", _goldText.text);
        Assert.Same(_stabAction, _player.SwordAttackAction);
        Assert.False(_buy.gameObject.activeSelf);

        _player.transform.position = new Vector3(-4f, 0f, 0f);
        EngineHost.Step();
        // Stepping out of the trigger closes the menu.
        Assert.False(_menu.gameObject.activeSelf);

        _progression.UnlockSkin(2);
        _progression.SetSkin(2);
        _progression.SetHadFirstRun();
        string _saved = PlayerPrefs.GetString("PlayerProgression");
        // Reset clears everything, so the progression string written back below is the only state
        // that survives into the new boot.
        EngineHost.Reset();
        PlayerPrefs.SetString("PlayerProgression", _saved);
        EngineHost.Boot(typeof(Player).Assembly);

        // The module has to be fetched again because the reboot makes a new one.
        _progression = Module<Module_PlayerProgression>();
        Assert.Equal(0, _progression.GetGold());
        Assert.Equal(70, _progression.GetExp());
        Assert.Equal(2, _progression.GetSkin());
        Assert.True(_progression.IsSkinUnlocked(1) && _progression.IsSkinUnlocked(2));
        Assert.True(_progression.HadFirstRun());
        Assert.Equal(new[] { "1:1", "2:1" }, _progression.GetUpgradeInfo().Select(u => u.index + ":" + u.level));
        _player = Spawn();
        // The restored Vitality level gives 4 HP at spawn, the same as when it was bought.
        Assert.Equal(4f, _player.Stats.MaxHP);
        Assert.Equal(_stabAction.name, _player.SwordAttackAction.name);
        Assert.Equal("2", _player.Animator.gameObject.name);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The hub's skin corner: a trigger with InteractionBase and CharacterCustomizer, its camera,
    // light, showcase spot and a hidden canvas with buttons and texts named by their fields.
    static CharacterCustomizer BuildCustomizer(Player _player)
    {
        var _root = new GameObject("Customizer");
        _root.SetActive(false);
        _root.transform.position = new Vector3(0f, 0f, 4f);
        _root.AddComponent<BoxCollider>().isTrigger = true;
        _root.AddComponent<InteractionBase>();
        var _customizer = _root.AddComponent<CharacterCustomizer>();
        // Shorthand for wiring a private field of the customizer by name.
        void Set(string _field, object _value) => DungeonScenes.Set(_customizer, _field, _value);
        Transform _canvas = Ui<Transform>(_root.transform, "Canvas");
        _canvas.gameObject.SetActive(false);
        Set("canvas", _canvas.gameObject);
        Set("playerCanvas", _player.transform.Find("HUD").gameObject);
        Set("cameraObject", Ui<Transform>(_root.transform, "Camera").gameObject);
        Set("spotLight", Ui<Transform>(_root.transform, "SpotLight").gameObject);
        Set("playerTransform", Ui<Transform>(_root.transform, "Showcase"));
        Set("cinemachineCamera", Ui<Cinemachine.CinemachineVirtualCamera>(_root.transform, "VCam", typeof(Cinemachine.CinemachineTransposer)));
        foreach (string _name in new[] { "buttonExit", "buttonLeft", "buttonRight", "selectionButton" })
        {
            Set(_name, Ui<Button>(_canvas, _name, typeof(Button), typeof(CanvasGroup)));
        }
        // The selection button's CanvasGroup and its Buy and Select children are what show whether
        // the shown skin can be bought or chosen.
        Transform _selection = _canvas.Find("selectionButton");
        Set("selectionButtonCanvasGroup", _selection.GetComponent<CanvasGroup>());
        Set("selectionButtonPurchaseVisualization", Ui<Transform>(_selection, "Buy").gameObject);
        Set("selectionButtonSelectVisualisation", Ui<Transform>(_selection, "Select").gameObject);
        Set("removeAdsMessage", Ui<Transform>(_canvas, "removeAdsMessage").gameObject);
        foreach (string _name in new[] { "skinCountText", "skinNameText", "characterCostText" })
        {
            Set(_name, Ui<TextMeshProUGUI>(_canvas, _name));
        }
        _root.SetActive(true);
        return _customizer;
    }

    [Fact]
    public void CustomizerBrowsesSkinsAndBuysOnlyWithTheNoAdsPurchase()
    {
        var _progression = Module<Module_PlayerProgression>();
        Player _player = Spawn();
        CharacterCustomizer _customizer = BuildCustomizer(_player);
        Transform _canvas = _customizer.transform.Find("Canvas");
        GameObject _heroSkin = _player.Animator.gameObject;
        _player.Inventory.AddCoin(250);
        _player.transform.position = new Vector3(0f, 0f, 4f);
        Interact();
        // The 0.4 s gives the customizer's opening time to pass before the canvas and the player's
        // light are checked.
        EngineHost.StepSeconds(0.4f);
        Assert.True(_canvas.gameObject.activeSelf);
        Assert.False(_player.PlayerLight.enabled);
        Assert.Equal("( 1 / 2 )", Text(_canvas, "skinCountText"));
        Assert.Equal("Hero", Text(_canvas, "skinNameText"));
        // The shown skin is the equipped one, so there is nothing to buy or choose.
        Assert.False(Button(_canvas, "selectionButton").gameObject.activeSelf);

        Click(Button(_canvas, "buttonRight"));
        Assert.Equal("( 2 / 2 )", Text(_canvas, "skinCountText"));
        Assert.Equal("Shadow Mask", Text(_canvas, "skinNameText"));
        Assert.Equal("200", Text(_canvas, "characterCostText"));
        Assert.Equal("2", _player.Animator.gameObject.name);
        Assert.True(_canvas.Find("removeAdsMessage").gameObject.activeSelf);
        // Without the no-ads purchase the button is dimmed to half alpha, and the Click below
        // takes no gold and unlocks nothing.
        Assert.Equal(0.5f, Button(_canvas, "selectionButton").GetComponent<CanvasGroup>().alpha);
        Click(Button(_canvas, "selectionButton"));
        Assert.Equal(250, _progression.GetGold());
        Assert.False(_progression.IsSkinUnlocked(2));

        // Leaving puts the equipped skin back on the player.
        Click(Button(_canvas, "buttonExit"));
        EngineHost.StepSeconds(0.4f);
        Assert.False(_canvas.gameObject.activeSelf);
        Assert.True(_player.transform.Find("HUD").gameObject.activeSelf);
        Assert.Same(_heroSkin, _player.Animator.gameObject);

        UnityEngine.Purchasing.StoreStandIn.SetPaid("noads_aa");
        // Init lets the purchase module see the product just marked paid before the customizer is
        // opened again.
        Module<Module_RemoveAdPurchase>().Init(_ => { });
        // Called directly because the player still stands in the trigger.
        _customizer.OnInteract();
        EngineHost.StepSeconds(0.4f);
        Click(Button(_canvas, "buttonRight"));
        Assert.Equal(1f, Button(_canvas, "selectionButton").GetComponent<CanvasGroup>().alpha);
        Click(Button(_canvas, "selectionButton"));
        // Buying the 200-coin skin out of 250 leaves 50; it is unlocked, equipped, and its button
        // hidden.
        Assert.Equal(50, _progression.GetGold());
        Assert.True(_progression.IsSkinUnlocked(2));
        Assert.Equal(2, _progression.GetSkin());
        Assert.False(Button(_canvas, "selectionButton").gameObject.activeSelf);

        Click(Button(_canvas, "buttonLeft"));
        // Skin 1 is unlocked but no longer equipped, so the button shows Select.
        Assert.True(_canvas.Find("selectionButton/Select").gameObject.activeSelf);
        Click(Button(_canvas, "selectionButton"));
        Assert.Equal(1, _progression.GetSkin());
        // Choosing a skin also closes the customizer and turns the player's light back on.
        Assert.False(_canvas.gameObject.activeSelf);
        Assert.True(_player.PlayerLight.enabled);
        Assert.Same(_heroSkin, _player.Animator.gameObject);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TextListenersLeftFromAnotherSceneAreDroppedAndTheLiveOnesStillFollow()
    {
        var _progression = Module<Module_PlayerProgression>();
        Player _player = Spawn();
        var _old = new GameObject("OldHubTexts");
        _progression.AddTextListenerGold(_old.AddComponent<Text>());
        _progression.AddTextListenerExp(Ui<Text>(_old.transform, "Exp"));
        Object.Destroy(_old);
        // Object.Destroy takes effect at the end of the frame, so this Step makes the old texts
        // really gone before new listeners are added.
        EngineHost.Step();
        Text _gold = Ui<Text>(null, "Gold"), _exp = Ui<Text>(null, "Exp");
        _progression.AddTextListenerGold(_gold);
        _progression.AddTextListenerExp(_exp);

        _player.Inventory.AddCoin(30);
        _player.Inventory.AddExp(12);
        Assert.Equal("30", _gold.text);
        // The coin and exp updates reach the live texts without the destroyed ones stopping them.
        Assert.Equal("12", _exp.text);
    }
}
