/*
 * Builds floor layouts from a seed and floor number with Program.BuildFloor and checks the
 * RoomData grid that LevelDataGenerator leaves in rooms. The grid is indexed [y, x], and steps
 * gives each door index its grid direction. Layout turns a grid into a string, so two builds can
 * be compared for being equal. The last test builds a generator on its own, with its special room
 * limits replaced, to watch how each type's count is rolled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The floor layout LevelDataGenerator builds from the run's seed and floor.
/// </summary>
public class FloorLayoutTests : GameTest
{
    /// <summary>
    /// Same door order as the rest of the game: -x, -y, +x, +y. (k + 2) % 4 is the facing door.
    /// </summary>
    static readonly IntVector2[] steps = { new IntVector2(-1, 0), new IntVector2(0, -1), new IntVector2(1, 0), new IntVector2(0, 1) };

    static RoomData[,] Floor(string _seed, int _floor)
    {
        // On failure, the message carries both the recorded exceptions and the logs.
        Assert.True(Program.BuildFloor(_seed, _floor) != null, string.Join("\n", EngineHost.Exceptions) + string.Join("\n", EngineHost.Logs));
        return Object.FindObjectOfType<LevelDataGenerator>().rooms;
    }

    static string Layout(RoomData[,] _rooms)
    {
        var _text = new StringBuilder();
        foreach (RoomData _room in _rooms)
        {
            // Appends one entry per cell in row order: the type's number, its four door flags as
            // "True" or "False", then a semicolon. For example, a cell of type 1 with only door 2
            // open gives "1FalseFalseTrueFalse;".
            _text.Append((int)_room.roomType).Append(string.Join("", _room.doors)).Append(';');
        }
        return _text.ToString();
    }

    [Fact]
    public void SameSeedAndFloorRebuildTheSameGridAndAnotherFloorAnother()
    {
        string _first = Layout(Floor("ABCD1234", 0));
        Assert.Equal(_first, Layout(Floor("ABCD1234", 0)));
        // A different floor with the same seed, or a different seed with the same floor, must give
        // a different layout.
        Assert.NotEqual(_first, Layout(Floor("ABCD1234", 1)));
        Assert.NotEqual(_first, Layout(Floor("ZZZZ9999", 0)));
    }

    [Theory]
    [InlineData("ABCD1234", 0)]
    [InlineData("QWERTY12", 3)]
    public void GridKeepsItsRules(string _seed, int _floor)
    {
        RoomData[,] _rooms = Floor(_seed, _floor);
        RoomData _start = null, _boss = null;
        foreach (RoomData _room in _rooms)
        {
            if (_room.roomType == RoomType.Start) _start = _room;
            if (_room.roomType == RoomType.Boss) _boss = _room;
            // Empty cells have no doors. Every other cell has at least one.
            Assert.Equal(_room.roomType != RoomType.Empty, _room.HasDoors());
            for (int k = 0; k < 4; k++)
            {
                if (!_room.doors[k]) continue;
                IntVector2 _next = _room.location + steps[k];
                // Every door leads to a room whose door on the facing side is open too.
                Assert.True(_rooms[_next.y, _next.x].doors[(k + 2) % 4]);
            }
        }
        // Start and boss are at least 3 apart.
        Assert.True(IntVector2.Distance(_start.location, _boss.location) >= 3);

        // The crucial path alone leads from the start room to the boss room.
        var _seen = new HashSet<RoomData> { _start };
        // A breadth-first search from the start that only enters crucial-path cells. The start
        // room is seeded into the search whatever its own crucialPath flag is.
        var _open = new Queue<RoomData>(_seen);
        while (_open.Count > 0)
        {
            RoomData _room = _open.Dequeue();
            for (int k = 0; k < 4; k++)
            {
                if (!_room.doors[k]) continue;
                IntVector2 _next = _room.location + steps[k];
                RoomData _neighbour = _rooms[_next.y, _next.x];
                if (_neighbour.crucialPath && _seen.Add(_neighbour)) _open.Enqueue(_neighbour);
            }
        }
        Assert.Contains(_boss, _seen);
    }

    [Fact]
    public void EverySpecialRoomTypeGetsItsCountRoll()
    {
        // Shop and gauntlet 0-1 each, on fresh seeds: a shop that rolls 0 must not spare the
        // gauntlet its roll, so some floor has both at 0 (each is a count left after placing). A
        // type fixed at 0 never appears.
        bool _bothRolledNone = false;
        for (int i = 0; i < 60 && !_bothRolledNone; i++)
        {
            var _shop = new LevelDataGenerator.SpecialRoomLimit { minSegments = 0, maxSegments = 1, type = RoomType.Shop };
            var _gauntlet = new LevelDataGenerator.SpecialRoomLimit { minSegments = 0, maxSegments = 1, type = RoomType.Gauntlet };
            var _none = new LevelDataGenerator.SpecialRoomLimit { minSegments = 0, maxSegments = 0, type = RoomType.Reward };
            // Built directly and given its settings by reflection before its first step, so
            // generation uses these limits, no receivers and a fixed seed.
            LevelDataGenerator _generator = DungeonScenes.BuildDungeon();
            DungeonScenes.Set(_generator, "specialRooms", new List<LevelDataGenerator.SpecialRoomLimit> { _none, _shop, _gauntlet });
            DungeonScenes.Set(_generator, "roomDataRecievers", new GameObject[0]);
            DungeonScenes.Set(_generator, "randomSeed", "SEED" + i);
            _generator.useSeed = true;
            // One step is enough for the generator to produce its rooms.
            EngineHost.Step();
            Assert.DoesNotContain(_generator.rooms.Cast<RoomData>(), r => r.roomType == RoomType.Reward);
            // maxSegments is read back after the step, alongside the check that no shop or
            // gauntlet was placed.
            _bothRolledNone = _shop.maxSegments == 0 && _gauntlet.maxSegments == 0
                && !_generator.rooms.Cast<RoomData>().Any(r => r.roomType == RoomType.Shop || r.roomType == RoomType.Gauntlet);
            // Removed, so the generators of earlier iterations do not pile up.
            Object.Destroy(_generator.gameObject);
        }
        Assert.True(_bothRolledNone);
    }
}
