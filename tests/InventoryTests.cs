/*
 * Tests that build seeded dungeon floors and check pickups, the shop slot, the weapon rack and
 * what carries over to the next floor. Floor builds a floor and returns its player. Drop and Touch
 * place objects on the player or walk him over them, and the engine is stepped so triggers fire.
 * The HUD texts and Module_PlayerProgression totals are then read back. ShopAndRack only takes
 * effect once it is assigned to DungeonScenes.RoomContent before a floor is built. It fills the
 * static shop and rack fields, which ShopItem and the second test read afterwards.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Pickups and inventory, shop and weapons.
/// </summary>
public class InventoryTests : GameTest
{
    /// <summary>
    /// Rewritten by every floor build that contains a boss room, so these always point at the most
    /// recently built floor's objects.
    /// </summary>
    static PurchaseItem shop;
    static LootableWeapon rack;

    static Player Floor(string _seed, int _floor)
    {
        Player _player = Program.BuildFloor(_seed, _floor);
        // Passes the collected engine exceptions as the failure message, so a build that returned
        // no player shows what threw.
        Assert.True(_player != null, string.Join("\n", EngineHost.Exceptions));
        return _player;
    }

    static T Drop<T>(Player _player, string _prefab) where T : ItemBase
    {
        // Spawned exactly on the player so its trigger overlaps at once, and the single Step gives
        // that overlap the frame the following assertions rely on.
        var _item = Object.Instantiate(Resources.Load<GameObject>(_prefab), _player.transform.position, Quaternion.identity).GetComponent<T>();
        EngineHost.Step();
        return _item;
    }

    // Moves the player off the object and back onto it, so its trigger is entered anew.
    static void Touch(Player _player, Component _target)
    {
        // Three units is enough to leave the trigger; each move gets its own Step so the exit and
        // the new entry fall in separate frames.
        _player.transform.position = _target.transform.position + Vector3.right * 3f;
        EngineHost.Step();
        _player.transform.position = _target.transform.position;
        EngineHost.Step();
    }

    static Transform Find(Player _player, string _path) => _player.transform.Find("HUD/Gameplay/" + _path);
    /// <summary>
    /// Assumes a UI Text at that path; a wrong path makes Find return null and the call throw.
    /// </summary>
    static string Text(Player _player, string _path) => Find(_player, _path).GetComponent<Text>().text;

    static T Data<T>(string _path) where T : Object => Resources.Load<T>("Data/" + _path);

    // The boss room (every floor has one) holds a shop slot and a weapon rack, as a room scene would.
    static void ShopAndRack(Room _room)
    {
        if (_room.roomType != RoomType.Boss) return;
        // Takes the room's second child as the content parent; every piece added below sits under
        // it.
        Transform _content = _room.transform.GetChild(1);
        var _slot = Child(_content, "ShopSlot", new Vector3(3, 0, 0));
        _slot.AddComponent<BoxCollider>().isTrigger = true;
        Child(_slot.transform, "Price", Vector3.zero).AddComponent<TextMesh>();
        Child(_slot.transform, "CoinIcon", Vector3.zero).AddComponent<SpriteRenderer>();
        shop = _slot.AddComponent<PurchaseItem>();
        // Only one spawnable item, a Powerup prefab, so whatever the slot picks can be cast to
        // Powerup by ShopItem.
        DungeonScenes.Set(shop, "spawnableItems", new ItemBase[] { Resources.Load<GameObject>("Prefabs/Powerup").GetComponent<Powerup>() });

        var _rack = Child(_content, "WeaponRack", new Vector3(-3, 0, 0));
        _rack.AddComponent<SphereCollider>().isTrigger = true;
        _rack.AddComponent<InteractionBase>();
        // An empty renderer array gives the glow effect nothing to outline.
        DungeonScenes.Set(_rack.AddComponent<InteractionEffect_OutlineGlow>(), "renderers", new MeshRenderer[0]);
        rack = _rack.AddComponent<LootableWeapon>();
        // The holder sits one unit above the rack; the second test reads its first child as the
        // offered weapon.
        DungeonScenes.Set(rack, "prefabHolder", Child(_rack.transform, "Holder", Vector3.up).transform);
    }

    static GameObject Child(Transform _parent, string _name, Vector3 _local)
    {
        var _child = new GameObject(_name);
        _child.transform.SetParent(_parent);
        _child.transform.localPosition = _local;
        return _child;
    }

    // The slot's item waits hidden until the room is entered.
    static Powerup ShopItem() => (Powerup)typeof(PurchaseItem).GetField("spawnedItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(shop);

    [Fact]
    public void PickupsFillTheInventoryAndTheNextFloorGetsTheRunBack()
    {
        Player _player = Floor("INV12345", 0);
        var _progression = Module<Module_PlayerProgression>();
        // An unknown upgrade saved before a known one.
        _progression.AddUpgrade(new UpgradeInfo { index = 99, level = 1 });
        // These are added after floor 0 is built, so they first count on floor 1: that floor's 6
        // HP is the 4 reached here plus these 2 levels.
        _progression.AddUpgrade(new UpgradeInfo { index = 1, level = 2 });

        Drop<Coin>(_player, "Prefabs/Coin");
        Drop<Key>(_player, "Prefabs/Key");
        // Each drop counts once, so one coin and one key give exactly 1 of each.
        Assert.Equal((1, 1), (_player.Inventory.Coins, _player.Inventory.Keys));
        Assert.Equal(("1", "1"), (Text(_player, "Counters/CoinText"), Text(_player, "Counters/KeyText")));
        Assert.Contains(Find(_player, "DamageNumbers").GetComponentsInChildren<Text>(), t => t.text == "+1");
        Assert.Equal((1, 1, 1), (_progression.GetGold(), _progression.RunGold, _progression.RunKeys));

        // A heart is left lying while the player is unhurt, and heals once he is hurt.
        Heart _heart = Drop<Heart>(_player, "Prefabs/Heart");
        Assert.True(_heart.Lootable);
        // One point of damage leaves him at 2, so the Touch that follows lets the heart heal him
        // back to 3.
        _player.Stats.Damage(1, _player.transform.position, null);
        Touch(_player, _heart);
        Assert.Equal((3f, false), (_player.Stats.MinHP, _heart.Lootable));

        // The experience orb flies into the player and is taken; the experience itself comes with the kill.
        var _orb = Object.Instantiate(Resources.Load<GameObject>("Prefabs/ExperienceOrb"), _player.transform.position + Vector3.forward * 3f, Quaternion.identity);
        var _kill = new GameObject("Killed").AddComponent<DamageEffect_GivePlayerExp>();
        DungeonScenes.Set(_kill, "amount", 5);
        // OnDeath is called directly on a bare object; the 5 experience comes from this call and
        // not from the orb.
        _kill.OnDeath();
        EngineHost.StepSeconds(3f);
        Assert.False(_orb.activeSelf);
        Assert.Equal((5, "5", 5, 5), (_player.Inventory.Exp, Text(_player, "Counters/ExpText"), _progression.GetExp(), _progression.RunExp));

        // Put far away at (20,20,20) so it is only picked up through Touch, after its data is
        // swapped.
        Powerup _powerup = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Powerup"), Vector3.one * 20f, Quaternion.identity).GetComponent<Powerup>();
        DungeonScenes.Set(_powerup, "data", Data<Powerup_Data>("Powerups/Powerup_HeartContainer"));
        Touch(_player, _powerup);
        Assert.Equal((4f, 4f), (_player.Stats.MinHP, _player.Stats.MaxHP));
        Assert.Equal(2, Find(_player, "Counters/PowerupIcons").childCount);
        Assert.Equal("Heart Container", Text(_player, "Counters/PowerupText"));
        Assert.Equal("Shader_Hit", _player.transform.Find("LootFlash").GetComponent<Renderer>().sharedMaterial.shader.name);

        // Next floor: the run's counters come back, the powerup and the upgrade (2 levels) re-apply,
        // the unknown upgrade leaves the save.
        Player _next = Floor("INV12345", 1);
        Assert.Equal((1, 1, 5), (_next.Inventory.Coins, _next.Inventory.Keys, _next.Inventory.Exp));
        Assert.Equal("1", Text(_next, "Counters/CoinText"));
        Assert.Equal(2, Find(_next, "Counters/PowerupIcons").childCount);
        Assert.Equal((6f, 6f), (_next.Stats.MinHP, _next.Stats.MaxHP));
        Assert.Equal(new[] { 1 }, _progression.GetUpgradeInfo().Select(u => u.index));
        Assert.DoesNotContain("99", PlayerPrefs.GetString("PlayerProgression"));
    }

    [Fact]
    public void ShopSellsOnceForEnoughCoinsAndTheRackSwapsWeapons()
    {
        // Must be set before the first Floor call so the hook runs while the rooms are built.
        DungeonScenes.RoomContent = ShopAndRack;
        Floor("SHOP1234", 0);
        Powerup_Data _first = ShopItem().Data;
        Player _player = Floor("SHOP1234", 0);
        Powerup _item = ShopItem();
        // Two builds with the same seed must offer the same powerup data.
        Assert.Same(_first, _item.Data);
        Assert.Equal("5", shop.GetComponentInChildren<TextMesh>().text);

        Room _room = shop.GetComponentInParent<Room>();
        _player.transform.position = _room.transform.position;
        // One second inside the room is given for the hidden item to appear.
        EngineHost.StepSeconds(1f);
        Assert.True(_item.gameObject.activeSelf);

        Touch(_player, shop);
        Assert.True(_item.Lootable);
        // With 7 coins the price of 5 is taken once: 7 - 5 = 2. The second Touch buys nothing, and
        // the price text is hidden.
        _player.Inventory.AddCoin(7);
        Touch(_player, shop);
        Touch(_player, shop);
        Assert.Equal((2, false, false), (_player.Inventory.Coins, _item.Lootable, shop.transform.Find("Price").gameObject.activeSelf));
        Assert.Equal(1, Module<Module_PlayerProgression>().RunPowerupCount());

        // The rack holds a weapon loaded on room load; interacting swaps it with the one in hand.
        Transform _holder = rack.transform.Find("Holder"), _hand = _player.transform.Find("Visualisation/SwordPivot/WeaponSlot");
        GameObject _offered = _holder.GetChild(0).gameObject, _held = _hand.GetChild(0).gameObject;
        Weapon_Data _weapon = _offered.GetComponent<Weapon>().Data;
        // Touch only brings the rack into range; the Attack press, released a frame later, is what
        // swaps the weapons.
        Touch(_player, rack);
        EngineHost.SetButton("Attack", true);
        EngineHost.Step();
        EngineHost.SetButton("Attack", false);
        EngineHost.Step();
        Assert.Equal((_offered, _held), (_hand.GetChild(0).gameObject, _holder.GetChild(0).gameObject));
        Assert.Same(_weapon, _player.WeaponData);
        Assert.Same(_weapon, Module<Module_PlayerProgression>().RunWeapon);
        Assert.Equal(_weapon.Name, Text(_player, "Counters/PowerupText"));

        Assert.Same(_weapon, Floor("SHOP1234", 1).WeaponData);
    }

    [Fact]
    public void NextFloorSkipsApplyOnceEffectsAndFirstFloorUpgradesButReappliesStats()
    {
        // These flags are set on the loaded assets themselves, so the floor builds below read the
        // changed values.
        Data<Powerup_Data>("Powerups/Powerup_HeartContainer").applyEffectOnce = true;
        Data<Upgrade_Data>("Upgrades/Upgrade_Vitality").applyOnFirstFloorOnly = true;
        // Added before floor 0 is built, so Vitality's one level already counts there and gives
        // the 4 HP asserted.
        Module<Module_PlayerProgression>().AddUpgrade(new UpgradeInfo { index = 1, level = 1 });
        Player _player = Floor("RULES123", 0);
        float _walk = _player.Stats.WalkSpeed;
        Assert.Equal(4f, _player.Stats.MaxHP);
        _player.Inventory.AddPowerup(Data<Powerup_Data>("Powerups/Powerup_HeartContainer"));
        _player.Inventory.AddPowerup(Data<Powerup_Data>("Powerups/Powerup_SwiftBoots"));
        Assert.Equal((5f, _walk + 1f), (_player.Stats.MaxHP, _player.Stats.WalkSpeed));

        Player _next = Floor("RULES123", 1);
        // On floor 1 both the apply-once heart container and the first-floor-only upgrade drop
        // out, so 5 falls to 3. The swift boots' walk bonus is applied again.
        Assert.Equal((3f, _walk + 1f), (_next.Stats.MaxHP, _next.Stats.WalkSpeed));
        Assert.Equal(3, Find(_next, "Counters/PowerupIcons").childCount);
    }
}
