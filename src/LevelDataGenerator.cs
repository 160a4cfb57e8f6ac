/*
 * Builds a random dungeon layout as a grid of RoomData and hands it to listener objects. Start
 * chooses a seed and creates the shared System.Random. ConfigureGrid then runs GenerateMapAsync
 * off the main thread: it places the start, two waypoint and boss cells, carves Battle rooms with
 * DrawPath, and turns some crowded non-path cells into special rooms. It also links other rooms to
 * their neighbours with doors and empties any room left without doors. Only then does it switch to
 * the Unity thread and pass the grid, the same generator, the seed and the start cell to each
 * receiver. Every random choice draws from rnd in a fixed order, so adding or removing a draw
 * anywhere changes everything generated after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using CielaSpike;

[RequireComponent(typeof(LevelRoomGenerator))]
[Serializable]
public class LevelDataGenerator : AppBase
{
    /// <summary>
    /// Indexed [row, column], that is [y, x], and rebuilt from scratch by GenerateMapAsync.
    /// </summary>
    [SerializeField]
    public RoomData[,] rooms;
    public IntVector2 gridSize;
    /// <summary>
    /// Start and boss cells; DrawPath also reads endPosition to keep paths from stepping onto the
    /// boss cell early.
    /// </summary>
    IntVector2 startPosition;
    IntVector2 endPosition;
    /// <summary>
    /// Two waypoints that the paths pass through, kept apart from start, boss and each other.
    /// </summary>
    IntVector2 midPosition;
    IntVector2 mid2Position;
    /// <summary>
    /// Per-type counts of special rooms; SpawnSpecialRooms rewrites maxSegments and removes used-up
    /// entries, so a run consumes this list.
    /// </summary>
    [SerializeField]
    List<SpecialRoomLimit> specialRooms;
    [SerializeField]
    public bool useSeed;
    [SerializeField, EnableIf("useSeed")]
    string randomSeed;
    /// <summary>
    /// A non-path cell becomes special only when more than this many of its eight neighbours are
    /// Battle rooms; with the default of 2, at least 3 are needed.
    /// </summary>
    [SerializeField]
    int specialRoomSensitivity = 2;
    /// <summary>
    /// One generator for the whole layout, later passed on to receivers, which keep drawing from
    /// it.
    /// </summary>
    System.Random rnd;
    /// <summary>
    /// Objects given the finished grid; each is expected to carry an IRecieveLevelData component.
    /// </summary>
    [SerializeField]
    GameObject[] roomDataRecievers;

    /// <summary>
    /// When set, the boss cell may be anywhere on the grid instead of on an edge.
    /// </summary>
    [SerializeField]
    bool smallDungeon;

    void Start()
    {
        var _module = GetModule<Module_Dungeon>();

        // An inspector seed wins; otherwise a non-empty seed from the dungeon module turns seeding
        // on.
        if (!useSeed)
        {
            string _seed = _module.Seed;

            if (!string.IsNullOrEmpty(_seed))
            {
                useSeed = true;
                randomSeed = _seed;
            }
        }

        if (useSeed)
        {
            int _floor = _module.Floor;
            // Adding the floor number to the seed's hash gives each floor of one seed its own
            // layout.
            rnd = new System.Random(randomSeed.GetHashCode() + _floor);
        }
        else
        {
            // Without any seed the module makes one, and it is kept in randomSeed so receivers get
            // it too.
            randomSeed = _module.RandomizeSeed();
            rnd = new System.Random(randomSeed.GetHashCode());
        }
 
        this.ConfigureGrid();
    }

    /// <summary>
    /// Gives each room a door facing the other; both calls are needed so the link exists from
    /// either side. The direction comes from the two locations, so the rooms are expected to be
    /// grid neighbours.
    /// </summary>
    void LinkRooms(RoomData _room1, RoomData _room2)
    {
        _room1.SetDoor(IntVector2.Direction(_room1.location, _room2.location));
        _room2.SetDoor(IntVector2.Direction(_room2.location, _room1.location));
    }


    RoomData GetRoom(IntVector2 _location)
    {
        return rooms[_location.y, _location.x];
    }

    /// <summary>
    /// Picks a cell on the grid's border. A coin flip decides whether to fix the row (top or
    /// bottom) or the column (left or right), and another picks the side. The free coordinate comes
    /// from Random.Next, whose upper bound is exclusive, so it ranges from 0 to size minus 2. On a
    /// 6x4 grid this might give y 3 with x from 0 to 4.
    /// </summary>
    IntVector2 GetRandomCornerPosition()
    {
        IntVector2 corner = new IntVector2(-1, -1);

        if (rnd.Next(0, 2) == 0)
        {
            corner.y = rnd.Next(0, 2) == 0 ? 0 : gridSize.y - 1;
        }
        else
        {
            corner.x = rnd.Next(0, 2) == 0 ? 0 : gridSize.x - 1;
        }

        // corner.y is still -1 only when the column was fixed above, so the row is the coordinate
        // left to draw.
        if (corner.y == -1)
        {
            corner.y = rnd.Next(0, gridSize.y - 1);
        }
        else
        {
            corner.x = rnd.Next(0, gridSize.x - 1);
        }

        return corner;
    }

    /// <summary>
    /// Both coordinates come from Next(0, size - 1), so they range from 0 to size minus 2; on a 5x5
    /// grid x and y fall in 0..3.
    /// </summary>
    IntVector2 GetRandomPosition()
    {
        return new IntVector2(rnd.Next(0, gridSize.x - 1), rnd.Next(0, gridSize.y - 1));
    }

    bool IsValidLocation(IntVector2 _location)
    {
        if (_location.x >= 0 && _location.y >= 0 && _location.x < gridSize.x && _location.y < gridSize.y)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walks from _start toward _end one grid step at a time, turning each Empty cell it enters
    /// into a Battle room. On a crucial path it also flags new cells and links doors between each
    /// pair of consecutive cells, existing rooms included. Other paths only carve rooms and leave
    /// doors to the connector pass. Entering an existing room or stepping off the grid counts as a
    /// try, and after more than 30 the walk stops short of _end.
    /// </summary>
    void DrawPath(IntVector2 _start, IntVector2 _end, bool _crucialPath = false)
    {
        IntVector2 current = _start;
        int tries = 0;

        while (IntVector2.Distance(current, _end) > 0)
        {
            if (tries > 30)
            {
                break;
            }

            IntVector2 direction = IntVector2.Direction(current, _end);
            // The step toward _end comes from IntVector2.Direction, with a fresh coin flip passed
            // to RemoveDiagonal on every step.
            direction.RemoveDiagonal(rnd.Next(0, 2) == 0);

            IntVector2 nextPos = current + direction;

            // While more than one away from _end, a step onto the boss cell is dropped and redrawn
            // without counting a try, so a path enters the boss cell only when at most one step is
            // left.
            if (IntVector2.Distance(current, _end) > 1)
            {
                if (nextPos == endPosition)
                {
                    continue;
                }
            }

            if (IsValidLocation(nextPos))
            {
                // Entering an existing room counts as a try even though the walk still moves on.
                if (rooms[nextPos.y, nextPos.x].roomType != RoomType.Empty)
                {
                    if (_crucialPath)
                    {
                        LinkRooms(GetRoom(current), GetRoom(nextPos));
                    }
                    current = nextPos;

                    tries++;
                }
                else
                {
                    rooms[nextPos.y, nextPos.x].roomType = RoomType.Battle;
                    if (_crucialPath)
                    {
                        rooms[nextPos.y, nextPos.x].crucialPath = true;
                        LinkRooms(GetRoom(current), GetRoom(nextPos));
                    }
                    current = nextPos;
                }
            }
            else
            {
                tries++;
            }
        }
    }

    /// <summary>
    /// Rolls how many rooms of each special type to place, then scans every non-crucial cell and
    /// turns it into a random remaining special type when enough Battle rooms surround it. Non-path
    /// Battle rooms can be replaced this way.
    /// </summary>
    void SpawnSpecialRooms()
    {
        for (int i = 0; i < specialRooms.Count; i++)
        {
            // Next's upper bound is exclusive, hence the +1: min 1 and max 3 draws 1, 2 or 3,
            // which is written back into maxSegments as the target.
            if (specialRooms[i].minSegments != specialRooms[i].maxSegments)
            {
                int _targetSpecials = rnd.Next(specialRooms[i].minSegments, specialRooms[i].maxSegments + 1);
                specialRooms[i].maxSegments = _targetSpecials;
            }
            if (specialRooms[i].maxSegments == 0)
            {
                // The i-- keeps the loop from skipping the entry that slides into the removed
                // slot.
                specialRooms.Remove(specialRooms[i--]);
            }
        }

        for (int i = 0; i < gridSize.y; i++)
        {
            for (int j = 0; j < gridSize.x; j++)
            {
                if (rooms[i, j].crucialPath)
                {
                    continue;
                }

                int _adCount = 0;

                // Counts Battle rooms among the up to eight surrounding cells; off-grid cells and
                // the cell itself are skipped.
                for (int y = -1; y != 2; y++) // 3
                {
                    for (int x = -1; x != 2; x++)
                    {
                        RoomType _targetType = RoomType.Empty;

                        if (IsValidLocation(new IntVector2(j + x, i + y)) && (x != 0 || y != 0))
                        {
                            _targetType = rooms[i + y, j + x].roomType;
                        }
                        else
                        {
                            continue;
                        }

                        if (_targetType == RoomType.Battle)
                        {
                            _adCount++;
                        }
                    }
                }

                // The type is picked uniformly from the remaining entries, and an entry leaves the
                // list once its count reaches zero, so no type is placed more often than rolled.
                if (_adCount > specialRoomSensitivity)
                {
                    if (specialRooms.Count > 0)
                    {
                        int _roomIndex = rnd.Next(0, specialRooms.Count);

                        rooms[i, j].roomType = specialRooms[_roomIndex].type;
                        specialRooms[_roomIndex].maxSegments--;
                        if (specialRooms[_roomIndex].maxSegments == 0)
                        {
                            specialRooms.Remove(specialRooms[_roomIndex]);
                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// Also exposed as an inspector button. StartCoroutineAsync runs GenerateMapAsync on a
    /// background thread until it yields Ninja.JumpToUnity.
    /// </summary>
    [Button("Recalculate")]
    private void ConfigureGrid()
    {
        this.StartCoroutineAsync(GenerateMapAsync());
    }

    private IEnumerator GenerateMapAsync()
    {
        // Replacing the whole grid means all room types, flags and doors are rebuilt on every run.
        rooms = new RoomData[gridSize.y, gridSize.x];

        for (int i = 0; i < gridSize.y; i++)
        {
            for (int j = 0; j < gridSize.x; j++)
            {
                rooms[i, j] = new RoomData();
                rooms[i, j].location = new IntVector2(j, i);
            }
        }

        // The result is discarded, but the call still consumes random draws and so shifts every
        // later value from rnd.
        GetRandomCornerPosition();
        startPosition = GetRandomCornerPosition();
        // Redraws the boss cell until it lies at least 3 from the start: on an edge normally,
        // anywhere when smallDungeon is set.
        while (IntVector2.Distance(startPosition, endPosition) < 3)
        {
            if (!smallDungeon)
            {
                endPosition = GetRandomCornerPosition();
            }
            else
            {
                endPosition = GetRandomPosition();
            }
        }
        // The first waypoint must be at least 2 from start and boss; the second also needs at
        // least 3 from the first.
        midPosition = GetRandomPosition();
        while (IntVector2.Distance(midPosition, startPosition) < 2 || IntVector2.Distance(midPosition, endPosition) < 2)
        {
            midPosition = GetRandomPosition();
        }
        mid2Position = GetRandomPosition();

        while (IntVector2.Distance(mid2Position, midPosition) < 3 || IntVector2.Distance(mid2Position, startPosition) < 2 || IntVector2.Distance(mid2Position, endPosition) < 2)
        {
            mid2Position = GetRandomPosition();
        }

        // apply start, mid, end
        rooms[startPosition.y, startPosition.x].roomType = RoomType.Start;
        rooms[startPosition.y, startPosition.x].crucialPath = true;

        rooms[midPosition.y, midPosition.x].roomType = RoomType.Battle;
        rooms[midPosition.y, midPosition.x].crucialPath = true;
        rooms[mid2Position.y, mid2Position.x].roomType = RoomType.Battle;
        rooms[mid2Position.y, mid2Position.x].crucialPath = true;

        rooms[endPosition.y, endPosition.x].roomType = RoomType.Boss;
        rooms[endPosition.y, endPosition.x].crucialPath = true;

        // Start, first waypoint and boss form the linked crucial path. The second waypoint joins
        // only through non-crucial paths, and each of the last two is drawn on a coin flip.
        DrawPath(startPosition, midPosition, true);
        DrawPath(midPosition, endPosition, true);

        DrawPath(startPosition, mid2Position);

        if (rnd.Next(0, 2) == 0)
            DrawPath(midPosition, mid2Position);
        if (rnd.Next(0, 2) == 0)
            DrawPath(mid2Position, endPosition);

        SpawnSpecialRooms();

        // run connectors
        for (int i = 0; i < gridSize.y; i++)
        {
            for (int j = 0; j < gridSize.x; j++)
            {
                // Connector pass: each non-empty room off the crucial path gets doors to
                // orthogonal neighbours, while crucial cells keep the doors DrawPath gave them.
                if (rooms[i, j].roomType == RoomType.Empty || rooms[i, j].crucialPath)
                {
                    continue;
                }

                int _adCount = 0;

                // Sets the most doors to add per type; Next(2, 3) always returns 2 for Battle, and
                // unlisted types stay at 0 and get no new doors.
                switch (rooms[i, j].roomType)
                {
                    case RoomType.Treasure:
                        _adCount = 1;
                        break;
                    case RoomType.Secret:
                        _adCount = 4;
                        break;
                    case RoomType.Gauntlet:
                        _adCount = 4;
                        break;
                    case RoomType.Battle:
                        _adCount = rnd.Next(2, 3);
                        break;
                    case RoomType.Boss:
                        _adCount = 1;
                        break;
                    case RoomType.Shop:
                        _adCount = 1;
                        break;
                    case RoomType.Reward:
                        _adCount = 4;
                        break;
                }

                List<RoomData> validNeighbours = new List<RoomData>();

                for (int y = -1; y != 2; y++) // 3
                {
                    for (int x = -1; x != 2; x++)
                    {
                        // The x + y == 0 test skips the centre and two diagonals, and x * y != 0
                        // skips the other two, leaving left, right, up and down.
                        if (x + y == 0)
                        {
                            continue;
                        }

                        if (!IsValidLocation(new IntVector2(j + x, i + y)))
                        {
                            continue;
                        }

                        if (x * y != 0)
                        {
                            continue;
                        }

                        // Only Battle, Start and Gauntlet neighbours can be linked to.
                        switch (rooms[i + y, j + x].roomType)
                        {
                            case RoomType.Battle:
                            case RoomType.Start:
                            case RoomType.Gauntlet:
                                break;
                            default:
                                continue;
                        }

                        validNeighbours.Add(rooms[i + y, j + x]);
                    }
                }

                if (validNeighbours.Count > 0)
                {
                    // A count of 1 links one random neighbour. Otherwise the shuffled list is
                    // linked in order until _adCount runs out, so a Secret room with two eligible
                    // neighbours gets two doors.
                    if (_adCount == 1)
                    {
                        LinkRooms(rooms[i, j], validNeighbours[rnd.Next(0, validNeighbours.Count)]);
                    }
                    else
                    {
                        validNeighbours.Shuffle(rnd);
                        for (int _remIndex = 0; _remIndex < validNeighbours.Count; _remIndex++)
                        {
                            if (_adCount > 0)
                            {
                                LinkRooms(rooms[i, j], validNeighbours[_remIndex]);
                                _adCount--;
                            }
                        }
                    }
                }
            }
        }
        for (int i = 0; i < gridSize.y; i++)
        {
            for (int j = 0; j < gridSize.x; j++)
            {
                // A room still without doors cannot be reached, so it becomes Empty again before
                // receivers see the grid.
                if (rooms[i, j].roomType != RoomType.Empty && !rooms[i, j].HasDoors())
                {
                    rooms[i, j].roomType = RoomType.Empty;
                }
            }
        }

        // Receivers are Unity components, so the rest runs on the main thread.
        yield return Ninja.JumpToUnity;

        for (int i = 0; i < roomDataRecievers.Length; i++)
        {
            var _reciever = roomDataRecievers[i].GetComponent<IRecieveLevelData>();
            if (_reciever != null)
            {
                // Receivers share this rnd and continue its sequence, so their order in the array
                // affects what each one draws.
                roomDataRecievers[i].GetComponent<IRecieveLevelData>().OnDataGenerated(rooms, rnd, randomSeed, startPosition);
            }
            else
            {
                Debug.LogFormat("Object {0} added to Room Data Receivers does not inherit IRecieveLevelData interface", roomDataRecievers[i].name);
            }
        }
    }

    /// <summary>
    /// Range for how many rooms of one special type to place; after SpawnSpecialRooms, maxSegments
    /// holds the rolled count minus the rooms placed.
    /// </summary>
    [Serializable]
    public class SpecialRoomLimit
    {
        public int minSegments;
        public int maxSegments;
        public RoomType type;
    }
}
