/*
 * Builds whole floors with Program.BuildFloor and checks what LevelRoomGenerator makes of the
 * layout: every room placed, turned and linked door to door, the per-room and global listeners
 * told, the progress slider filled, and the minimap revealing rooms. Build sets the
 * DungeonScenes.DungeonContent hook for a single build, and that hook lets a test change the
 * generator object before generation runs. RoomContent likewise adds a Recorder to each room.
 * AddRecorder appends a Recorder to one of the generator's listener arrays. Field reads fields by
 * reflection, private ones included. CheckRooms is the shared check for each built floor, and its
 * return value (the number of rooms) feeds the count assertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The layout's debug view and receivers; LevelRoomGenerator builds the floor's room scenes; the minimap.
/// </summary>
public class FloorBuildingTests : GameTest
{
    /// <summary>
    /// Door index k steps one cell: 0 is -x, 1 is -y, 2 is +x and 3 is +y. (k + 2) % 4 is therefore
    /// the facing door on the neighbour: 0 pairs with 2, and 1 pairs with 3.
    /// </summary>
    static readonly IntVector2[] steps = { new IntVector2(-1, 0), new IntVector2(0, -1), new IntVector2(1, 0), new IntVector2(0, 1) };

    class Recorder : MonoBehaviour, IReactToRoom
    {
        /// <summary>
        /// Room events in the order they arrive. The tests look at the first event and count
        /// GenerationDone.
        /// </summary>
        public readonly List<ERoomEvent> events = new List<ERoomEvent>();
        public System.Random rnd;
        /// <summary>
        /// Keeps the Random handed to the room, so a test can assert that each room received one.
        /// </summary>
        public void OnRoomLoaded(Room _room, System.Random _rnd) { rnd = _rnd; }
        public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type) { events.Add(_event); }
        // Same name as the receiver call, but no IRecieveLevelData: must never be called.
        public void OnDataGenerated(RoomData[,] _roomData, System.Random _rnd, string _seed, IntVector2 _startLocation) { events.Add(ERoomEvent.Reward); }
    }

    public FloorBuildingTests()
    {
        // Each test starts with no dungeon hook set.
        DungeonScenes.DungeonContent = null;
    }

    static T Field<T>(object _target, string _name)
    {
        // Looks the field up on the runtime type only. An unknown name makes GetField return null,
        // and GetValue then throws.
        return (T)_target.GetType().GetField(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(_target);
    }

    static Player Build(string _seed, int _floor, Action<GameObject> _dungeon = null)
    {
        DungeonScenes.DungeonContent = _dungeon;
        // The finally clears the hook even when BuildFloor throws, so a failed build cannot pass
        // it on to the next build.
        try
        {
            return Program.BuildFloor(_seed, _floor);
        }
        finally
        {
            DungeonScenes.DungeonContent = null;
        }
    }

    static Recorder AddRecorder(GameObject _generator, string _field)
    {
        var _recorder = new GameObject("Recorder").AddComponent<Recorder>();
        var _room = _generator.GetComponent<LevelRoomGenerator>();
        // roomDataRecievers is a field of LevelDataGenerator. Every other listener array belongs
        // to LevelRoomGenerator.
        object _owner = _field == "roomDataRecievers" ? _generator.GetComponent<LevelDataGenerator>() : _room;
        // Writes back a longer copy of the array with the recorder's object appended, keeping the
        // existing entries.
        DungeonScenes.Set(_owner, _field, Field<GameObject[]>(_owner, _field).Append(_recorder.gameObject).ToArray());
        return _recorder;
    }

    /// <summary>
    /// Every room cell has its room at allRooms[x, y], placed and turned to its doors, each door
    /// warping to the neighbour's facing door. Counts the rooms; notes a 2-door room that turned.
    /// </summary>
    static int CheckRooms(ref bool _turned)
    {
        var _generator = UnityEngine.Object.FindObjectOfType<LevelRoomGenerator>();
        RoomData[,] _data = _generator.roomData;
        // Single throws unless the layout has exactly one start room.
        RoomData _start = _data.Cast<RoomData>().Single(r => r.roomType == RoomType.Start);
        foreach (RoomData _cell in _data)
        {
            // allRooms is indexed [x, y], while the layout arrays elsewhere are read as [y, x].
            Room _room = _generator.allRooms[_cell.location.x, _cell.location.y];
            if (_cell.roomType == RoomType.Empty)
            {
                Assert.Null(_room);
                continue;
            }
            Assert.Equal(_cell.roomType, _room.roomType);
            Assert.Equal((_cell.location.x, _cell.location.y), (_room.gridX, _room.gridY));
            // Positions are offsets from the start room, scaled by RoomSize. For example, cell (3,
            // 2) with the start at (1, 2) sits (2, 0) grid steps times RoomSize away, and the
            // start room itself sits at the origin.
            Assert.Equal((_cell.location - _start.location).ToVector3() * DungeonScenes.RoomSize, _room.transform.position);
            // Generation hid every room's geometry; the player stands in the start room, which shows it again.
            Assert.Equal(_cell.roomType == RoomType.Start, _room.transform.GetChild(0).gameObject.activeSelf);
            for (int k = 0; k < 4; k++)
            {
                Door _door = _room.doors.GetDoor(k);
                if (!_cell.doors[k])
                {
                    // A side with no door either has no Door or shows its wall with the door mesh
                    // hidden.
                    Assert.True(_door == null || !_door.transform.Find("DoorMesh").gameObject.activeSelf && _door.transform.Find("Wall").gameObject.activeSelf);
                    continue;
                }
                // The door sits on the side of its grid direction and warps to the neighbour's facing door.
                Assert.True(Vector3.Distance((_door.transform.position - _room.transform.position).normalized, DungeonScenes.DoorDirections[k]) < 0.01f, _cell.roomType + " door " + k);
                Assert.True(_door.transform.Find("DoorMesh").gameObject.activeSelf);
                IntVector2 _next = _cell.location + steps[k];
                Door _facing = _generator.allRooms[_next.x, _next.y].doors.GetDoor((k + 2) % 4);
                // The door's teleport volume must target the very Transform at the centre of the
                // neighbour's facing door.
                Assert.Same(_facing.center, Field<Transform>(_door.GetComponentInChildren<TeleportVolume>(true), "targetPosition"));
            }
            // A room with exactly two doors that is not at identity rotation is one the generator
            // turned to fit its doors.
            _turned |= _room.doors.GetDoorArray().Count(d => d != null) == 2 && _room.transform.rotation != Quaternion.identity;
        }
        // The count covers every non-empty cell, which is the number of rooms expected to receive
        // content and progress.
        return _data.Cast<RoomData>().Count(r => r.roomType != RoomType.Empty);
    }

    [Fact]
    public void DebugViewShowsTheGridAsLabelledColouredCellsWithDoorMarks()
    {
        var _object = new GameObject("GenerationDebug");
        var _grid = _object.AddComponent<GridLayoutGroup>();
        var _view = _object.AddComponent<DrawGenerationDebug>();
        DungeonScenes.Set(_view, "gridLayout", _grid);
        DungeonScenes.Set(_view, "dataTemplate", DungeonScenes.BuildCellTemplate(new GameObject("Templates").transform));

        // FillGrid(3, 2) makes 3 columns and 2 rows. Its cells are indexed [y, x], so _cells[1, 2]
        // is labelled "x:2 y:1".
        _view.FillGrid(new IntVector2(3, 2));
        var _cells = Field<DrawGenerationDebugData[,]>(_view, "data");
        Assert.Equal(6, _grid.transform.childCount);
        Assert.Equal(3, _grid.constraintCount);
        Assert.Equal("x:2 y:1", _cells[1, 2].text.text);
        Assert.True(_cells[1, 2].gameObject.activeSelf);

        var _rooms = new RoomData[2, 3];
        foreach (int i in Enumerable.Range(0, 6))
        {
            // i runs row by row, so i = 4 gives the cell [1, 1] at location (1, 1), and i = 5
            // gives [1, 2] at location (2, 1).
            _rooms[i / 3, i % 3] = new RoomData { location = new IntVector2(i % 3, i / 3) };
        }
        _rooms[0, 0].roomType = RoomType.Start;
        _rooms[0, 0].doors[2] = true;
        _rooms[0, 1].roomType = RoomType.Boss;
        _rooms[0, 1].doors[0] = true;
        // Typed cells show their type name and colour (Start green, Boss grey). Empty cells stay
        // white with their coordinate label. Each door flag shows its door mark.
        _view.UpdateGrid(_rooms);
        Assert.Equal(new[] { "Start", "Boss", "x:2 y:0" }, new[] { _cells[0, 0].text.text, _cells[0, 1].text.text, _cells[0, 2].text.text });
        Assert.Equal(new[] { Color.green, Color.grey, Color.white }, new[] { _cells[0, 0].image.color, _cells[0, 1].image.color, _cells[0, 2].image.color });
        Assert.Equal(new[] { false, false, true, false }, _cells[0, 0].doorImages.Select(d => d.gameObject.activeSelf));
        Assert.True(_cells[0, 1].doorImages[0].gameObject.activeSelf);

        _view.ColorGridTile(Color.black, new IntVector2(2, 1));
        _view.NameGridTile("here", new IntVector2(2, 1));
        Assert.Equal(Color.black, _cells[1, 2].image.color);
        Assert.Equal("here", _cells[1, 2].text.text);

        // A new fill replaces the old cells once the frame ends.
        _view.FillGrid(new IntVector2(2, 2));
        // The old cells are only removed when the frame ends, so one step is needed before the
        // child count drops to 4.
        EngineHost.Step();
        Assert.Equal(4, _grid.transform.childCount);
    }

    [Fact]
    public void FloorBuildingPlacesTurnsAndLinksEveryRoomThenSpawnsThePlayer()
    {
        var _contents = new List<Recorder>();
        DungeonScenes.RoomContent = _room =>
        {
            var _recorder = new GameObject("Recorder").AddComponent<Recorder>();
            // Child 1 of a room is where its content lives. Content placed there gets the room's
            // events.
            _recorder.transform.SetParent(_room.transform.GetChild(1));
            _contents.Add(_recorder);
        };
        Recorder _global = null;
        Slider _slider = null;
        bool _turned = false;

        // The layout hash differs per process, so floors are built until a 2-door room had to turn.
        for (int _floor = 0; _floor < 6 && !_turned; _floor++)
        {
            _contents.Clear();
            Player _player = Build("BUILD123", _floor, _generator =>
            {
                // A listener added to the whole generator, not to one room, which must hear
                // GenerationDone exactly once.
                _global = AddRecorder(_generator, "globalRoomListeners");
                _slider = _generator.GetComponentInChildren<Slider>(true);
            });
            Assert.True(_player != null, string.Join("\n", EngineHost.Exceptions));
            Assert.Equal("Player(Clone)", _player.name);

            int _count = CheckRooms(ref _turned);

            // Exactly one Recorder per room, and every one of them got its Random and saw
            // GenerationDone before any other event.
            Assert.Equal(_count, _contents.Count);
            Assert.All(_contents, c => Assert.NotNull(c.rnd));
            Assert.All(_contents, c => Assert.Equal(ERoomEvent.GenerationDone, c.events.First()));
            // The progress slider ends full: both its value and its maximum equal the number of
            // rooms.
            Assert.Equal((float)_count, _slider.value);
            Assert.Equal((float)_count, _slider.maxValue);
            // The loading canvas under the generator is gone once the floor is finished.
            Assert.Null(UnityEngine.Object.FindObjectOfType<LevelRoomGenerator>().GetComponentInChildren<Canvas>(true));
            Assert.Single(_global.events, e => e == ERoomEvent.GenerationDone);
        }
        Assert.True(_turned);
    }

    [Theory]
    [InlineData(7, 4)]
    [InlineData(4, 7)]
    public void NonSquareGridBuildsLinksAndMapsEveryRoom(int _width, int _height)
    {
        // A few floors, since rooms on the far edges come only with some layouts.
        for (int _floor = 0; _floor < 4; _floor++)
        {
            // The hook runs before generation, so the grid size applies to this floor.
            Player _player = Build("WIDE1234", _floor, _generator => _generator.GetComponent<LevelDataGenerator>().gridSize = new IntVector2(_width, _height));
            Assert.True(_player != null, string.Join("\n", EngineHost.Exceptions));
            RoomData[,] _data = UnityEngine.Object.FindObjectOfType<LevelRoomGenerator>().roomData;
            // The layout array has the height as its first dimension and the width as its second.
            Assert.Equal((_height, _width), (_data.GetLength(0), _data.GetLength(1)));
            bool _turned = false;
            CheckRooms(ref _turned);
            RoomData _start = _data.Cast<RoomData>().Single(r => r.roomType == RoomType.Start);
            var _cells = Field<DrawGenerationDebugData[,]>(UnityEngine.Object.FindObjectOfType<LevelMiniMap>(), "data");
            // The minimap shows the start cell in white.
            Assert.Equal(Color.white, _cells[_start.location.y, _start.location.x].image.color);
        }
    }

    [Fact]
    public void AStraySceneLoadedDuringTheBuildNeitherStallsItNorLeavesAHandler()
    {
        // Reads the private static backing field of SceneManager.sceneLoaded. Handlers counts the
        // entries in its invocation list, with 0 when none are registered.
        var _event = typeof(SceneManager).GetField("sceneLoaded", BindingFlags.NonPublic | BindingFlags.Static);
        int Handlers() => ((Delegate)_event.GetValue(null))?.GetInvocationList().Length ?? 0;
        int _before = Handlers();
        Slider _slider = null;
        Player _player = Build("STRAY123", 0, _generator =>
        {
            _slider = _generator.GetComponentInChildren<Slider>(true);
            // Starts an additive load of a scene that is not part of the floor while the build is
            // under way.
            SceneManager.LoadSceneAsync("Stray", LoadSceneMode.Additive);
        });
        Assert.True(_player != null, string.Join("\n", EngineHost.Exceptions));
        bool _turned = false;
        // The progress equals the room count, so the stray scene did not count as a room.
        Assert.Equal((float)CheckRooms(ref _turned), _slider.value);
        // The finished floor no longer listens to scene loads.
        Assert.Equal(_before, Handlers());
    }

    [Fact]
    public void StrayReceiverIsLoggedAndACellWithoutSceneIsSkipped()
    {
        Recorder _stray = null;
        Player _player = Build("SKIP1234", 0, _generator =>
        {
            // Recorder does not implement IRecieveLevelData, so it is logged and never called. Its
            // OnDataGenerated would otherwise add a Reward event.
            _stray = AddRecorder(_generator, "roomDataRecievers");
            // With no boss scenes at all, the boss cell has no scene that matches it.
            _generator.GetComponent<LevelRoomGenerator>().boss = new SceneField[0];
        });

        Assert.True(_player != null, string.Join("\n", EngineHost.Exceptions));
        Assert.Contains("Object Recorder added to Room Data Receivers does not inherit IRecieveLevelData interface", EngineHost.Logs);
        Assert.Empty(_stray.events);
        var _generator = UnityEngine.Object.FindObjectOfType<LevelRoomGenerator>();
        RoomData _boss = _generator.roomData.Cast<RoomData>().Single(r => r.roomType == RoomType.Boss);
        // The log line names the cell's type and its open door count.
        Assert.Contains("Could not find map with specification Type: Boss, DoorCount: " + _boss.GetActiveDoorCount(), EngineHost.Logs);
        // The boss cell is skipped and left null, while the rest of the floor, including the start
        // room, is still built.
        Assert.Null(_generator.allRooms[_boss.location.x, _boss.location.y]);
        Assert.Contains(_generator.allRooms.Cast<Room>(), r => r != null && r.roomType == RoomType.Start);
    }

    [Fact]
    public void MiniMapShowsStartAndRevealsNeighboursOfEnteredRooms()
    {
        Player _player = Build("MAPS1234", 0);
        var _miniMap = UnityEngine.Object.FindObjectOfType<LevelMiniMap>();
        var _cells = Field<DrawGenerationDebugData[,]>(_miniMap, "data");
        RoomData[,] _data = UnityEngine.Object.FindObjectOfType<LevelDataGenerator>().rooms;
        RoomData _start = _data.Cast<RoomData>().Single(r => r.roomType == RoomType.Start);
        RoomData _boss = _data.Cast<RoomData>().Single(r => r.roomType == RoomType.Boss);
        // Minimap cells are indexed [y, x].
        Color Cell(IntVector2 _at) => _cells[_at.y, _at.x].image.color;
        // The grid's anchored position that centres a cell on a 20-unit grid. For example, (2, 1)
        // gives x = 20 * -3 + 10 = -50 and y = 20 * 2 - 10 = 30.
        Vector2 Focus(IntVector2 _at) => new Vector2(20 * -(_at.x + 1) + 10, 20 * (_at.y + 1) - 10);
        var _grid = _miniMap.GetComponentInChildren<GridLayoutGroup>().GetComponent<RectTransform>();

        Assert.Equal("MinimapIconStart", _cells[_start.location.y, _start.location.x].image.sprite.name);
        Assert.Equal("MinimapIconBoss", _cells[_boss.location.y, _boss.location.x].image.sprite.name);
        Assert.Equal(Color.white, Cell(_start.location));
        Assert.Equal(Focus(_start.location), _grid.anchoredPosition);
        // Takes the start room's first open door, whose neighbour must exist and show as hidden,
        // not yet revealed.
        int _door = Array.IndexOf(_start.doors, true);
        IntVector2 _next = _start.location + steps[_door];
        Assert.Equal(AppBase.Config.minimapHiddenColor, Cell(_next));
        // The boss cell has an icon but stays fully transparent until it is revealed.
        Assert.Equal(0f, Cell(_boss.location).a);

        // The player walks into the neighbour: its room sends Entered to the minimap.
        Room _room = UnityEngine.Object.FindObjectOfType<LevelRoomGenerator>().allRooms[_next.x, _next.y];
        _player.transform.position = _room.transform.position;
        Assert.True(EngineHost.StepUntil(() => Cell(_next) == Color.white, 120));
        // 0.3 s more for the grid to finish panning to the new room.
        EngineHost.StepSeconds(0.3f);
        Assert.Equal(Focus(_next), _grid.anchoredPosition);
        // The room just left changes from the current colour to the revealed colour.
        Assert.Equal(AppBase.Config.minimapRevealedColor, Cell(_start.location));
        RoomData _nextData = _data[_next.y, _next.x];
        for (int k = 0; k < 4; k++)
        {
            Assert.Equal(_nextData.doors[k], _cells[_next.y, _next.x].doorImages[k].gameObject.activeSelf);
            // The door back to the start is skipped, because the start cell is already revealed
            // rather than hidden.
            if (_nextData.doors[k] && k != (_door + 2) % 4)
            {
                Assert.Equal(AppBase.Config.minimapHiddenColor, Cell(_next + steps[k]));
            }
        }
    }
}
