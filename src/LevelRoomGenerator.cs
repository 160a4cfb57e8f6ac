/*
 * Turns the generated RoomData grid into a playable level by loading one additive room scene per
 * non-empty cell. OnDataGenerated stores the grid and generators and starts GenerationCoroutine.
 * That coroutine starts LoadRoom for each room and waits, with a loading slider, until every room
 * scene has arrived. It then pairs facing doors across neighbours, removes the loading canvas,
 * spawns the player and sends GenerationDone to the listeners. Each LoadRoom chooses a scene by
 * type, door count and alignment, places it relative to the start room, turns it until its doors
 * fit the needed openings and walls off the rest.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using CielaSpike;

using Debug = UnityEngine.Debug;

public class LevelRoomGenerator : AppBase, IRecieveLevelData
{
    /// <summary>
    /// The same [y, x] grid the data generator built.
    /// </summary>
    public RoomData[,] roomData;
    /// <summary>
    /// rnd continues the data generator's instance and picks scenes; rndRoom is seeded from the
    /// seed string alone and passed to each Room's Init.
    /// </summary>
    System.Random rnd;
    System.Random rndRoom;

    /// <summary>
    /// Indexed [x, y], the reverse of roomData.
    /// </summary>
    public Room[,] allRooms;

    [TabGroup("Scenes")]
    public SceneField[] start;
    [TabGroup("Scenes")]
    public SceneField[] battle;
    [TabGroup("Scenes")]
    public SceneField[] boss;
    [TabGroup("Scenes")]
    public SceneField[] gauntlet;
    [TabGroup("Scenes")]
    public SceneField[] secret;
    [TabGroup("Scenes")]
    public SceneField[] treasure;
    [TabGroup("Scenes")]
    public SceneField[] shop;
    [TabGroup("Scenes")]
    public SceneField[] reward;

    IntVector2 startLocation;
    int totalRoomCount;

    /// <summary>
    /// World distance between neighbouring room centres; a room is placed at its grid offset from
    /// the start room times this value.
    /// </summary>
    [SerializeField]
    float spawnDistance;

    [SerializeField]
    GameObject[] globalRoomListeners;
    /// <summary>
    /// Filled in Awake from globalRoomListeners, skipping objects without an IReactToRoom
    /// component; every loaded room gets each of these as a listener.
    /// </summary>
    List<IReactToRoom> globalRoomListenerInterfaces = new List<IReactToRoom>();

    void Awake()
    {
        for (int i = 0; i < globalRoomListeners.Length; i++)
        {
            IReactToRoom _reaction = globalRoomListeners[i].GetComponent<IReactToRoom>();
            if (_reaction != null)
            {
                globalRoomListenerInterfaces.Add(_reaction);
            }
        }
    }

    public void OnDataGenerated(RoomData[,] _roomData, System.Random _rnd, string _seed, IntVector2 _startLocation)
    {
        rnd = _rnd;
        // The floor number does not enter this seed, so room contents follow only the seed string.
        rndRoom = new System.Random(_seed.GetHashCode());
        // Width first and height second, to match allRooms' [x, y] indexing.
        allRooms = new Room[_roomData.GetLength(1), _roomData.GetLength(0)];
        startLocation = _startLocation;

        roomData = _roomData;
        StartCoroutineAsync(GenerationCoroutine());
    }

    private IEnumerator GenerationCoroutine()
    {
        // The slider and the sceneLoaded subscription need the Unity thread; the scan after
        // JumpBack runs in the background.
        yield return Ninja.JumpToUnity;

        int totalLoadedRooms = 0;
        totalRoomCount = 0;

        Slider getSlider = gameObject.GetComponentInChildren<Slider>(true);
        getSlider.value = 0;
        getSlider.minValue = 0;
        getSlider.maxValue = 100;
        // Counts every room scene loaded until all rooms are in; other scenes do not count. This
        // drives both the slider and the wait below.
        void countLoadedRoom(Scene _scene, LoadSceneMode _mode)
        {
            if (!_scene.GetRootGameObjects().Any(o => o.CompareTag("Room")))
            {
                return;
            }
            totalLoadedRooms++;
            getSlider.value = totalLoadedRooms;
        }
        SceneManager.sceneLoaded += countLoadedRoom;

        yield return Ninja.JumpBack;


        // i walks columns and j rows, so the location is (x, y) = (i, j).
        for (int i = 0; i < roomData.GetLength(1); i++)
        {
            for (int j = 0; j < roomData.GetLength(0); j++)
            {
                IntVector2 _location = new IntVector2(i, j);
                if (!IsLocationValid(_location))
                {
                    continue;
                }

                RoomData _roomData = roomData[_location.y, _location.x];
                if (_roomData.roomType == RoomType.Empty)
                {
                    continue;
                }

                // Scene loading has to start on the Unity thread, so each room jumps there and
                // back.
                yield return Ninja.JumpToUnity;

                // The offset from startLocation puts the start room at the world origin.
                this.StartCoroutineAsync(LoadRoom(_location, _location - startLocation, _roomData));
                totalRoomCount++;

                yield return Ninja.JumpBack;
            }
        }

        yield return Ninja.JumpToUnity;

        // The final count is only known now; LoadRoom lowers totalRoomCount for a room with no
        // matching scene, so the wait can still end.
        getSlider.maxValue = totalRoomCount;

        yield return new WaitUntil(() => totalLoadedRooms == totalRoomCount);
        SceneManager.sceneLoaded -= countLoadedRoom;

        // Every room is loaded at this point, so each door can find its neighbour; i is again x
        // and j is y.
        for (int i = 0; i < roomData.GetLength(1); i++)
        {
            for (int j = 0; j < roomData.GetLength(0); j++)
            {
                if (allRooms[i, j] == null)
                {
                    continue;
                }

                Door[] _tempDoors = allRooms[i, j].doors.GetDoorArray();
                for (int k = 0; k < _tempDoors.Length; k++)
                {
                    if (_tempDoors[k] != null)
                    {
                        switch (k)
                        {
                            case (int)EDirection.Left:
                                LinkDoors(k, new IntVector2(i - 1, j), _tempDoors[k]);
                                break;
                            case (int)EDirection.Top:
                                LinkDoors(k, new IntVector2(i, j - 1), _tempDoors[k]);
                                break;
                            case (int)EDirection.Right:
                                LinkDoors(k, new IntVector2(i + 1, j), _tempDoors[k]);
                                break;
                            case (int)EDirection.Down:
                                LinkDoors(k, new IntVector2(i, j + 1), _tempDoors[k]);
                                break;
                        }
                    }
                }
            }
        }

        // Removes the first child canvas found, inactive ones included.
        Destroy(gameObject.GetComponentInChildren<Canvas>(true).gameObject);

        System.GC.Collect();

        Instantiate<Player>(Assets.prefabPlayer);

        for (int i = 0; i < globalRoomListenerInterfaces.Count; i++)
        {
            // Listeners hear that generation is finished only after the player exists.
            globalRoomListenerInterfaces[i].OnRoomEvent(ERoomEvent.GenerationDone, new IntVector2(0,0 ), RoomType.Battle);
        }
    }

    /// <summary>
    /// Sets the door's type to the neighbour's room type and, when the neighbour has an opposite
    /// door, makes each door warp to the other's centre. Both rooms of a pair reach this, each
    /// setting the same two targets. Off-grid or unloaded neighbours leave the door untouched.
    /// </summary>
    private void LinkDoors(int _doorIndex, IntVector2 _location, Door _door)
    {
        if (!IsLocationValid(_location) || allRooms[_location.x, _location.y] == null)
        {
            return;
        }

        Door _otherDoor = allRooms[_location.x, _location.y].doors.GetDoorOpposite(_doorIndex);

        _door.SetType(allRooms[_location.x, _location.y].roomType);
        if (_otherDoor == null)
        {
            return;
        }

        _door.SetWarpTarget(_otherDoor.center);
        _otherDoor.SetWarpTarget(_door.center);

        return;
    }

    /// <summary>
    /// Empty and any other unlisted type fall through to null, which LoadRoom treats the same as
    /// finding no scene.
    /// </summary>
    string GetScene(RoomType _roomType, RoomDoorAlignment _alignment, int _doors)
    {
        switch (_roomType)
        {
            case RoomType.Start:
                return IterateScenes(ref start, _alignment, _doors);
            case RoomType.Battle:
                return IterateScenes(ref battle, _alignment, _doors);
            case RoomType.Treasure:
                return IterateScenes(ref treasure, _alignment, _doors);
            case RoomType.Secret:
                return IterateScenes(ref secret, _alignment, _doors);
            case RoomType.Gauntlet:
                return IterateScenes(ref gauntlet, _alignment, _doors);
            case RoomType.Boss:
                return IterateScenes(ref boss, _alignment, _doors);
            case RoomType.Shop:
                return IterateScenes(ref shop, _alignment, _doors);
            case RoomType.Reward:
                return IterateScenes(ref reward, _alignment, _doors);
        }

        return null;
    }

    /// <summary>
    /// Splits each scene name on '_' and reads the fourth part: its first character is the door
    /// count and its third is 'A' or 'C' for the alignment. A scene fits if it has at least _doors
    /// doors and either has 4 doors or matches the alignment, so a part like 3xC fits a 2-door
    /// Cross room. One fit is returned without a draw and several are picked with rnd. With none, a
    /// warning is logged and an empty string returned.
    /// </summary>
    string IterateScenes(ref SceneField[] _targetScene, RoomDoorAlignment _alignment, int _doors)
    {
        List<int> validRooms = new List<int>();

        for (int i = 0; i < _targetScene.Length; i++)
        {
            string[] _splittedScene = ((string)_targetScene[i]).Split('_');
            char[] _sceneSetup = _splittedScene[3].ToCharArray();

            int _doorCount = (int)Char.GetNumericValue(_sceneSetup[0]);
            if (_doorCount >= _doors)
            {
                bool _valid = false;

                if (_doorCount == 4)
                {
                    _valid = true;
                }

                switch (_alignment)
                {
                    case RoomDoorAlignment.Aside:
                        if (_sceneSetup[2] == 'A')
                        {
                            _valid = true;
                        }
                        break;
                    case RoomDoorAlignment.Cross:
                        if (_sceneSetup[2] == 'C')
                        {
                            _valid = true;
                        }
                        break;
                }

                if (_valid)
                {
                    validRooms.Add(i);
                }
            }
        }

        if (validRooms.Count == 1)
        {
            return _targetScene[validRooms[0]];
        }
        else if (validRooms.Count > 0)
        {
            return _targetScene[validRooms[rnd.Next(0, validRooms.Count)]];
        }

        Debug.LogWarning("Found no proper room setup");
        return string.Empty;
    }

    /// <summary>
    /// Cross when an opposite pair of doors (left and right, or top and down) is open, otherwise
    /// Aside; left plus top is Aside, left plus right is Cross.
    /// </summary>
    RoomDoorAlignment getRoomDoorAlignment(bool[] _activeDoors)
    {
        bool _cross = false;

        if (_activeDoors[(int)EDirection.Left] && _activeDoors[(int)EDirection.Right])
        {
            _cross = true;
        }
        if (_activeDoors[(int)EDirection.Top] && _activeDoors[(int)EDirection.Down])
        {
            _cross = true;
        }

        if (_cross)
        {
            return RoomDoorAlignment.Cross;
        }

        return RoomDoorAlignment.Aside;
    }

    bool IsLocationValid(IntVector2 _location)
    {
        // x is checked against the width and y against the height of the [y, x] grid.
        return (_location.y < roomData.GetLength(0) && _location.x < roomData.GetLength(1) && _location.x >= 0 && _location.y >= 0);
    }

    IEnumerator LoadRoom(IntVector2 _location, IntVector2 _offset, RoomData _roomData)
    {
        // Indexed in EDirection order, the same order as the room's door slots read below.
        bool[] _activeDoors = _roomData.doors;

        int _doorCount = _roomData.GetActiveDoorCount();
        RoomType _type = _roomData.roomType;
        RoomDoorAlignment _alignment = getRoomDoorAlignment(_activeDoors);

        string _currentScene = GetScene(_type, _alignment, _doorCount);
        if (string.IsNullOrEmpty(_currentScene))
        {
            Debug.LogFormat("Could not find map with specification Type: {0}, DoorCount: {1}", _type, _doorCount);
            // Counting the room off keeps the wait in GenerationCoroutine from hanging on a scene
            // that is never loaded.
            totalRoomCount--;
        }
        else
        {
            yield return Ninja.JumpToUnity;

            yield return StartCoroutine(LoadScene(_currentScene, Vector3.zero + _offset.ToVector3() * spawnDistance,

                (Room _room) =>
                {
                    // Stored [x, y], matching how GenerationCoroutine and LinkDoors read allRooms.
                    allRooms[_location.x, _location.y] = _room;
                    _room.gridY = _location.y;
                    _room.gridX = _location.x;

                    _room.Init(rndRoom);

                    List<bool> doorStates = new List<bool>();
                    doorStates.Add(_activeDoors[0]);
                    doorStates.Add(_activeDoors[1]);
                    doorStates.Add(_activeDoors[2]);
                    doorStates.Add(_activeDoors[3]);
                    bool _running = true;
                    int _safetyBreak = 10;

                    // While a needed opening has no door in the room's matching slot, the room
                    // turns a quarter turn about Y and ShiftDoors(true) is called, then the check
                    // repeats. A room that already fits makes no turn, and at most 10 passes run
                    // before a warning.
                    while (_running)
                    {
                        int _rotCount = 0;

                        for (int i = 0; i < doorStates.Count; i++)
                        {
                            if (doorStates[i] && _room.doors.GetDoor(i) == null)
                            {
                                _room.transform.Rotate(new Vector3(0, -90, 0));
                                _room.doors.ShiftDoors(true);
                                _rotCount++;
                                break;
                            }
                        }
                        if (_rotCount == 0)
                            _running = false;

                        _safetyBreak--;
                        if (_safetyBreak == 0)
                        {
                            Debug.LogWarning("Infinite loop detected");
                            break;
                        }
                    }

                    // Door slots the grid does not need are switched to walls; needed ones stay
                    // open.
                    for (int i = 0; i < 4; i++)
                    {
                        if (_room.doors.GetDoor(i) != null)
                        {
                            _room.doors.GetDoor(i).ChangeToWall(!doorStates[i]);
                        }
                    }

                    _room.OnGenerationDone();

                    for (int i = 0; i < globalRoomListenerInterfaces.Count; i++)
                    {
                        _room.AddListener(globalRoomListenerInterfaces[i]);
                    }

                })
            );


        }
    }

    IEnumerator LoadScene(string _scene, Vector3 _targetPosition, Action<Room> _callback)
    {
        // An additive load appends the scene, so the scene count taken before loading is the new
        // scene's index.
        int loadedLevelIndex = SceneManager.sceneCount;
        AsyncOperation loadOperation = SceneManager.LoadSceneAsync(_scene, LoadSceneMode.Additive);
        yield return new WaitUntil(() => loadOperation.isDone);

        GameObject[] sceneObjects = SceneManager.GetSceneAt(loadedLevelIndex).GetRootGameObjects();
        Room getRoom = null;

        // The first root object tagged Room supplies the Room component that is moved and passed
        // to the callback.
        for (int i = 0; i < sceneObjects.Length; i++)
        {
            if (sceneObjects[i].gameObject.CompareTag("Room"))
            {
                getRoom = sceneObjects[i].GetComponent<Room>();
                break;
            }
        }

        getRoom.gameObject.transform.position = _targetPosition;

        _callback(getRoom);
    }

    enum RoomDoorAlignment : int
    {
        Aside = 0,
        Cross = 1
    }

}
