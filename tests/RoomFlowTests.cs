/*
 * Exercises room flow, traps and the gauntlet as xUnit tests that drive the game by stepping
 * EngineHost frame by frame and asserting on scene state between steps. Room contents are built in
 * code through a DungeonScenes.RoomContent callback that adds components with Put and Add and sets
 * their fields by name with DungeonScenes.Set. Floor must run first, because it assigns pl, which
 * MoveTo, At, KillAll and NextPlayer read. The events list is filled by listeners from
 * RecordEvents and is shared within a test, so tests clear it after building and assert only on
 * what later steps record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Room flow, traps and gauntlet: the shipped player prefab walks into rooms built in code.
public class RoomFlowTests : GameTest
{
    /// <summary>
    /// Names appended by the RecordEvents listeners in firing order, which lets tests compare whole
    /// sequences such as RoomEntered then CombatStart.
    /// </summary>
    readonly List<string> events = new List<string>();
    /// <summary>
    /// Assigned by Floor; the player helpers below read it.
    /// </summary>
    Player pl;

    static T Put<T>(Component _parent, params object[] _f) where T : Component => Put<T>(_parent, Vector3.zero, _f);

    /// <summary>
    /// Creates a GameObject named after T under _parent, then hands it to Add; since a fresh object
    /// holds only a Transform, Put&lt;Transform&gt; returns that object's own Transform.
    /// </summary>
    static T Put<T>(Component _parent, Vector3 _local, params object[] _f) where T : Component
    {
        var _o = new GameObject(typeof(T).Name);
        _o.transform.SetParent(_parent.transform);
        _o.transform.localPosition = _local;
        return Add<T>(_o.transform, _f);
    }

    static T Add<T>(Component _on, params object[] _f) where T : Component
    {
        // Reuses a component already on the object, else adds one; _f is read as name, value
        // pairs, so its length must be even.
        T _c = _on.GetComponent<T>() ?? _on.gameObject.AddComponent<T>();
        for (int i = 0; i < _f.Length; i += 2) DungeonScenes.Set(_c, (string)_f[i], _f[i + 1]);
        return _c;
    }

    /// <summary>
    /// Gives the object a trigger BoxCollider two units wide and returns the component passed in,
    /// so calls can be nested.
    /// </summary>
    static T Trigger<T>(T _on) where T : Component => Add<BoxCollider>(_on, "m_IsTrigger", true, "m_Size", Vector3.one * 2).GetComponent<T>();

    static Transform In(Room r) => r.transform.GetChild(1);

    static EnemySpawner Spawner(Component _parent) => Object.Instantiate(AppBase.Assets.prefabEnemySpawner, _parent.transform);

    static AudioClip Clip(string _name) => new AudioClip { name = _name };

    static AnimationCurve Linear() => new AnimationCurve(new Keyframe { time = 0, value = 0 }, new Keyframe { time = 1, value = 1 });

    // A RoomAction whose events record their names without "On".
    void RecordEvents(Room r, Action _onEnd = null)
    {
        var _action = Put<RoomAction>(In(r));
        foreach (string _field in new[] { "OnRoomEntered", "OnRoomExit", "OnCombatStart", "OnCombatStop" })
        {
            var _event = new UnityEvent();
            // Substring(2) drops the "On" prefix; only OnCombatStop also runs _onEnd, after its
            // name is recorded.
            _event.AddListener(() => { events.Add(_field.Substring(2)); if (_field == "OnCombatStop") _onEnd?.Invoke(); });
            // Each field gets a fresh UnityEvent, replacing whatever the RoomAction held.
            DungeonScenes.Set(_action, _field, _event);
        }
    }

    /// <summary>
    /// Assert.IsType fails the test unless BuildFloor returns a Player for seed "ROOMFLOW".
    /// </summary>
    void Floor(int _floor) => pl = Assert.IsType<Player>(Program.BuildFloor("ROOMFLOW", _floor));

    // The floor's first room of the type, a door of it (not a wall) and the neighbour's door facing it.
    static (Room room, Door door, Door linked) RoomOf(RoomType _type)
    {
        Room _room = All<Room>().First(r => r.roomType == _type);
        // An active DoorMesh marks a real door, while walled slots have it inactive; null slots
        // are skipped.
        Door _door = _room.doors.GetDoorArray().First(d => d != null && d.transform.Find("DoorMesh").gameObject.activeSelf);
        // The facing door is any other door within 1.5 units of this one.
        return (_room, _door, All<Door>().First(d => d != _door && Vector3.Distance(d.transform.position, _door.transform.position) < 1.5f));
    }

    // A four-door room off the floor at x = 100, readied as LevelRoomGenerator does.
    static Room Standalone(RoomType _type, Action<Room> _content)
    {
        // The callback must be set before BuildRoom; tests read variables it assigns as soon as
        // Standalone returns.
        DungeonScenes.RoomContent = _content;
        Room _room = DungeonScenes.BuildRoom(_type, true, true, true, true);
        _room.transform.position = new Vector3(100, 0, 0);
        // Seed 1 is repeated in the boss test to predict the spawn counts drawn from this room's
        // random.
        _room.Init(new System.Random(1));
        _room.OnGenerationDone();
        return _room;
    }

    void MoveTo(Vector3 _pos, int _frames = 3)
    {
        // Height is forced to 0, so only x and z of _pos matter.
        pl.transform.position = new Vector3(_pos.x, 0, _pos.z);
        // Frames are counted at 60 per second, so the default 3 frames step 0.05 s.
        Wait(_frames / 60f);
    }

    /// <summary>
    /// A point behind the door, against its forward axis; after a walk-in the player ends up on the
    /// forward side.
    /// </summary>
    static Vector3 Outside(Door _door, float _d) => _door.transform.position - _door.transform.forward * _d;

    bool At(Vector3 _pos) => Vector3.Distance(pl.transform.position, _pos) < 0.05f;

    /// <summary>
    /// Steps at most _frames frames and returns false if the event was never recorded.
    /// </summary>
    bool Until(string _event, int _frames) => EngineHost.StepUntil(() => events.Contains(_event), _frames);

    /// <summary>
    /// Treats the first looping AudioSource as the music player; a null clip means the music has
    /// stopped.
    /// </summary>
    static AudioClip Music() => All<AudioSource>().First(s => s.loop).clip;

    static bool Played(string _clip) => All<AudioSource>().Any(s => s.played.Any(c => c.name == _clip));

    int KillAll(int _most = 9)
    {
        // Kills only Skullys tagged "Enemy", at most _most of them, crediting the player; the
        // count lets tests check how many were spawned.
        var _enemies = All<Enemy_Skully>().Where(e => e.CompareTag("Enemy")).Take(_most).ToList();
        _enemies.ForEach(e => e.GetComponent<Stats>().Damage(1000, e.transform.position, pl.gameObject));
        return _enemies.Count;
    }

    static void Wait(float _seconds) => EngineHost.StepSeconds(_seconds);

    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    /// <summary>
    /// True once a Player other than pl exists, meaning a floor was loaded.
    /// </summary>
    bool NextPlayer() => EngineHost.StepUntil(() => Object.FindObjectOfType<Player>() is Player p && p != pl);

    [Fact]
    public void BattleRoomEnteredFromOutsideFightsClearsAndItsPortalLoadsTheNextFloor()
    {
        // Set inside the CombatStop callback, so it captures whether music was off at that exact
        // moment.
        bool _musicStoppedAtEnd = false;
        DungeonScenes.RoomContent = r =>
        {
            if (r.roomType != RoomType.Battle) return;
            RecordEvents(r, () => _musicStoppedAtEnd = Music() == null);
            Spawner(In(r));
            Spawner(In(r));
            Trigger(Put<LevelPortal>(In(r), new Vector3(3, 0, -3)));
            Put<DungeonMusic>(In(r), "idleMusic", Clip("idle"), "battleMusic", Clip("battle"));
            // Forty loot points at one spot; the check after the clear allows one to twenty keys,
            // hearts and chests in total.
            for (int i = 0; i < 40; i++) Put<LootSpawnPoint>(In(r), new Vector3(-3, 0, 3));
            // The message component sits on the Image, which is the parent of the text.
            Add<UI_DungeonMessage>(Put<TextMeshProUGUI>(Put<Image>(In(r))).transform.parent);
        };
        Floor(0);
        var (_battle, _door, _linked) = RoomOf(RoomType.Battle);
        var _text = _battle.GetComponentInChildren<TextMeshProUGUI>(true);
        var _portal = _battle.GetComponentInChildren<LevelPortal>(true).gameObject;
        Assert.Equal("The Crypt \n 1-1", _text.text);
        Assert.False(_portal.activeSelf);
        events.Clear();

        // Just outside the door: walked in through it before Entered, then combat.
        MoveTo(Outside(_door, 0.3f), 1);
        Assert.Empty(events);
        // The one-frame move recorded nothing; the events come after the walk through the door,
        // within 120 frames.
        Assert.True(EngineHost.StepUntil(() => events.Count > 0, 120));
        // A negative dot product puts the player on the door's forward side, inside the room.
        Assert.True(Vector3.Dot(_door.transform.forward, _door.transform.position - pl.transform.position) < 0);
        Assert.Equal(new[] { "RoomEntered", "CombatStart" }, events);
        Wait(2f);
        Assert.True(At(_door.walkPoint.position));
        Assert.Equal("battle", Music().name);

        // No warp during combat.
        MoveTo(Outside(_door, 0.25f), 10);
        Assert.True(At(Outside(_door, 0.25f)));
        MoveTo(_door.walkPoint.position);

        // Floor 0: each spawner spawned 1 + random(0) = 1 enemy; combat ends only when both are dead.
        Assert.Equal(1, KillAll(1));
        // One of the two enemies is still alive, so no CombatStop within 60 frames.
        Assert.False(Until("CombatStop", 60));
        // Unity's random is seeded before the final kill, so everything that draws from it
        // afterward follows a fixed sequence.
        UnityEngine.Random.InitState(7);
        Assert.Equal(1, KillAll());
        float _killed = Time.time;
        Assert.True(Until("CombatStop", 60));
        // CombatStop lands about a quarter second after the last kill, with roughly one frame
        // (1/60 s) of slack.
        Assert.InRange(Time.time - _killed, 0.25f, 0.27f);
        Assert.True(_musicStoppedAtEnd && Played("Sfx_RoomClear") && _portal.activeSelf);
        Assert.Equal("idle", Music().name);
        Assert.InRange(All<Key>().Length + All<Heart>().Length + All<Chest>().Length, 1, 20);
        Wait(0.3f);
        // The message switches to the cleared text only after a further 0.3 s.
        Assert.Equal("Room Cleared", _text.text);

        // After combat the door warps the player to the linked door's landing point.
        MoveTo(Outside(_door, 0.25f), 60);
        // Standing behind the door for 60 frames lands the player on the linked door's center
        // point.
        Assert.True(At(_linked.center.position));
        Assert.Contains("RoomExit", events);

        // A second collider on the player touches it in the same frame: still one teleport.
        pl.gameObject.AddComponent<SphereCollider>();
        MoveTo(_portal.transform.position);
        Assert.True(NextPlayer());
        // The portal moved the dungeon from floor 0 to floor 1.
        Assert.Equal(1, Module<Module_Dungeon>().Floor);
    }

    [Fact]
    public void BossRoomFightsAtOnceCapsItsSpawnsAndItsHubPortalLoadsDungeonZero()
    {
        Floor(9);
        // The door into the floor's boss room wears the boss door material.
        Assert.Equal("Mat_BossDoor", RoomOf(RoomType.Boss).linked.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);

        GameObject _portal = null;
        Room _boss = Standalone(RoomType.Boss, r =>
        {
            RecordEvents(r);
            for (int i = 0; i < 3; i++) Spawner(In(r));
            _portal = Trigger(Put<LevelPortal>(In(r), new Vector3(3, 0, -3), "isHubPortal", true)).gameObject;
        });
        // Floor 9: 1 + random(9) enemies a spawner, at most 4, drawn from the room's random in order.
        var _random = new System.Random(1);
        // Next(0, 9) yields 0 to 8, so each spawner gets 1 to 9 enemies capped at 4; a draw of 6
        // gives min(7, 4) = 4.
        int _expected = Enumerable.Range(0, 3).Sum(i => Math.Min(1 + _random.Next(0, 9), 4));
        events.Clear();

        // Combat starts on the trigger frame; the player is not walked in.
        Vector3 _outside = Outside(_boss.doors.Back, 0.3f);
        MoveTo(_outside, 1);
        // A single frame outside the door is enough for both events.
        Assert.Equal(new[] { "RoomEntered", "CombatStart" }, events);
        Wait(2f);
        // Two seconds later the player is still where it was put, so no walk-in happened.
        Assert.True(At(_outside));
        Assert.Equal(_expected, KillAll());

        // The hub portal activates within 60 frames of the last kill.
        Assert.True(EngineHost.StepUntil(() => _portal.activeSelf, 60));
        MoveTo(_portal.transform.position);
        Assert.True(NextPlayer());
        // Dungeon 0, floor 0; its empty seed made the floor pick a new one.
        var _dungeon = Module<Module_Dungeon>();
        Assert.Equal((0, 0), (_dungeon.DungeonID, _dungeon.Floor));
        Assert.NotEqual("ROOMFLOW", _dungeon.Seed);
    }

    [Fact]
    public void TrapsStartOnEntrySpikesHurtInTheirWindowAndTheScytheWindsDown()
    {
        Floor(0);
        Trap_Spikes _spikes = null;
        Trap_Scythe _scythe = null;
        TrapContainer _traps = null;
        Transform _model = null;
        GameObject _volume = null;
        Room _room = Standalone(RoomType.Treasure, r =>
        {
            _traps = Put<TrapContainer>(In(r));
            var _trap = Put<Transform>(_traps, new Vector3(0, 0, -2));
            _model = Put<Transform>(_trap);
            _volume = Put<DamageVolume>(_trap).gameObject;
            // With speed π the sine 0.5 + 0.5·sin(πt) repeats every 2 s; at t = 0.1 it is about
            // 0.65, inside (0.6, 0.9), so the volume is up, and at t = 0.5 it is 1.0, so it is
            // down.
            _spikes = Add<Trap_Spikes>(_trap, "spikes", _model.gameObject, "damageVolume", _volume.GetComponent<DamageVolume>(),
                "speed", Mathf.PI, "animationCurve", Linear(), "damageEnableTime", new Vector2(0.6f, 0.9f));
            var _blade = Trigger(Put<Transform>(_traps, new Vector3(2, 0, 2)));
            _scythe = Add<Trap_Scythe>(_blade, "shadow", Put<SpriteRenderer>(_blade, new Vector3(0, 0.1f, 0.5f)),
                "swingBounds", new Vector2(-60, 60), "swingCurve", Linear(), "speedRange", new Vector2(2, 2));
            DungeonScenes.Set(_traps, "traps", new TrapBase[] { _spikes, _scythe });
        });
        // Both traps stay inactive until the room is entered.
        Assert.False(_spikes.gameObject.activeSelf || _scythe.gameObject.activeSelf);
        // Not entered yet: the container leaves them alone.
        _traps.ToggleTraps(false);

        MoveTo(Outside(_room.doors.Left, 0.3f), 40);
        // Entry turned the traps on even though ToggleTraps(false) was called before it.
        Assert.True(_spikes.gameObject.activeSelf && _spikes.enabled && _scythe.enabled && _scythe.GetComponent<Collider>().isTrigger);
        // The swinging shadow keeps its start height and depth.
        Assert.Equal((0.1f, 0.5f), (_scythe.transform.GetChild(0).localPosition.y, _scythe.transform.GetChild(0).localPosition.z));

        // On the spikes: the volume is up only inside (0.6, 0.9) of the sine, and only then hurts.
        MoveTo(_spikes.transform.position, 1);
        float _hp = pl.Stats.MinHP;
        // 150 frames cover 2.5 s, more than one full spike cycle.
        for (int i = 0; i < 150; i++)
        {
            bool _wasUp = _volume.activeSelf;
            EngineHost.Step();
            float _upDown = Mathf.Sin(Time.time * Mathf.PI) * 0.5f + 0.5f;
            Assert.Equal(_upDown > 0.6f && _upDown < 0.9f, _volume.activeSelf);
            // HP may drop only on a frame where the volume was up before or after the step.
            Assert.True(pl.Stats.MinHP == _hp || _wasUp || _volume.activeSelf);
            _hp = pl.Stats.MinHP;
        }
        Assert.True(_hp < 3);

        _traps.ToggleTraps(false);
        Assert.False(_spikes.enabled || _volume.activeSelf || _scythe.GetComponent<Collider>().isTrigger);
        Wait(2.5f);
        // After 2.5 s switched off, the spike model rests at local y = −60, to two decimals.
        Assert.Equal(-60f, _model.localPosition.y, 2);
        Assert.True(_scythe.enabled);
        Wait(0.6f);
        // The scythe is still enabled 2.5 s after switch-off and disables itself by 3.1 s.
        Assert.False(_scythe.enabled);

        // Turned on again, even while still winding down, it swings its full range.
        _traps.ToggleTraps(true);
        _traps.ToggleTraps(false);
        Wait(1f);
        _traps.ToggleTraps(true);
        // The off-and-on toggles land during a wind-down; 2.5 s later it must still reach its full
        // swing.
        Wait(2.5f);
        float _low = 180, _high = -180;
        for (int i = 0; i < 200; i++)
        {
            EngineHost.Step();
            // Maps the 0–360 Euler angle to −180..180; 300 becomes (480 % 360) − 180 = −60.
            float _angle = (_scythe.transform.rotation.eulerAngles.z + 180) % 360 - 180;
            (_low, _high) = (Mathf.Min(_low, _angle), Mathf.Max(_high, _angle));
        }
        Assert.True(_scythe.enabled && _scythe.GetComponent<Collider>().isTrigger);
        // Over 110 degrees of the 120 between the swing bounds must be covered.
        Assert.True(_high - _low > 110, _low + " " + _high);
    }

    [Fact]
    public void GauntletRunsItsWavesAfterItsPowerupIsLootedAndEndsWhenAllAreDead()
    {
        Floor(0);
        GameObject _item = null, _realm = null, _reward = null;
        Transform _bridge = null;
        Room _room = Standalone(RoomType.Gauntlet, r =>
        {
            RecordEvents(r);
            var _manager = Trigger(Put<Transform>(In(r)));
            Put<UnityEngine.AI.NavMeshSurface>(_manager);
            _item = Put<Rigidbody>(_manager, new Vector3(0, 0, 3)).gameObject;
            Add<Powerup>(Add<SphereCollider>(_item.transform, "m_IsTrigger", true));
            _realm = Put<Transform>(_manager).gameObject;
            var _waves = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                _waves[i] = Put<Transform>(_realm.transform);
                _waves[i].gameObject.SetActive(false);
                // Non-room-based spawners sit in inactive wave objects, so nothing spawns until a
                // wave is switched on.
                Add<EnemySpawner>(Spawner(_waves[i]), "roomBased", false).transform.localPosition = new Vector3(-3, 0, -3);
            }
            _reward = Put<Transform>(In(r), new Vector3(3, 0, 0)).gameObject;
            Add<GauntletManager>(_manager, "otherRealm", _realm, "reward", _reward, "waves", _waves);
            // When closed, the bridge sits three units along its right axis from the open
            // position.
            _bridge = Put<GauntletBridge>(In(r), new Vector3(0, 0, -3), "closedOffset", 3f).transform;
        });
        Assert.False(_item.activeSelf || _realm.activeSelf || _reward.activeSelf);
        Vector3 _open = _bridge.position;
        events.Clear();

        // Entered shows the powerup; the player's entry into the gauntlet starts combat, the bridge closes.
        MoveTo(Outside(_room.doors.Left, 0.3f), 40);
        // Entering only reveals the powerup; combat waits for the player to reach the trigger.
        Assert.Equal(new[] { "RoomEntered" }, events);
        Assert.True(_item.activeSelf);
        MoveTo(_room.transform.position, 70);
        Assert.Equal(new[] { "RoomEntered", "CombatStart" }, events);
        Assert.True(Vector3.Distance(_bridge.position, _open + _bridge.right * 3) < 0.01f);

        // Looting it swaps the room for the other realm and runs the waves 10 s apart.
        MoveTo(_item.transform.position);
        Assert.True(_realm.activeSelf && !_room.gameObject.activeSelf);
        // Keeps the player alive through more than 25 s of waiting among wave enemies.
        pl.Stats.SetInvulnerable(30f, true);
        Wait(2f);
        Assert.Equal(1, KillAll());
        // The second wave's enemy still lives after the last wave's 10 s: no end yet.
        Wait(23f);
        Assert.False(_reward.activeSelf || events.Contains("CombatStop"));
        Assert.Equal(1, KillAll());
        // Then the next once-a-second poll, 2 s, and the room is back.
        float _killed = Time.time;
        Assert.True(EngineHost.StepUntil(() => _reward.activeSelf, 300));
        // Two seconds plus up to about one second of polling.
        Assert.InRange(Time.time - _killed, 2f, 3.05f);
        // The room returns with the player placed where the powerup was looted.
        Assert.True(_room.gameObject.activeSelf && !_realm.activeSelf && At(_item.transform.position));
        Assert.True(Until("CombatStop", 100));
        Wait(1.1f);
        // The bridge is back at its open position about a second after CombatStop.
        Assert.True(Vector3.Distance(_bridge.position, _open) < 0.01f);
    }
}
