/*
 * Holds one dungeon room's grid cell, doors and the objects that react to it, and turns player
 * movement and spawner counts into events broadcast to every listener. Init gathers IReactToRoom
 * components under the second child and calls OnRoomLoaded on each; enemy spawners raise the
 * enemySpawners count from there. OnGenerationDone then bakes a navmesh if the room needs one and
 * broadcasts GenerationDone. Entering starts combat when spawners remain, and the count reaching
 * zero through OnSpawnerDestroyed ends it. The first child is shown only while the player is
 * inside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Room : AppBase
{
    public RoomType roomType;
    public Doors doors;
    public int gridX, gridY;

    private int seed;


    [SerializeField] private LootSpawnPoint lootSpawnPoint;
    [SerializeField] private int enemySpawners;
    [SerializeField] private BoxCollider boxCollider;

    private NavMeshSurface navMeshSurface;

    private List<IReactToRoom> roomObjects = new List<IReactToRoom>();

    public NavMeshSurface NavMeshSurface
    {
        get => navMeshSurface;
    }

    public void Init(System.Random _rnd)
    {
        
        // A battle room without a loot spawn point gets a new one, one unit above the room's
        // origin. It is added as a listener for later events but is not sent OnRoomLoaded.
        if (roomType == RoomType.Battle && lootSpawnPoint == null)
        {
            var newObject = new GameObject();
            newObject.transform.position = transform.position + Vector3.up * 1;

            var lootspawnpoint = newObject.AddComponent<LootSpawnPoint>();
            roomObjects.Add(lootspawnpoint);
        }
        
        
        // Spawners call OnSpawnerLoaded from their OnRoomLoaded, so enemySpawners grows on top of
        // its serialized value during this loop.
        var roomReactors = transform.GetChild(1).GetComponentsInChildren<IReactToRoom>();
        foreach (var reactToRoom in roomReactors)
        {
            roomObjects.Add(reactToRoom);
            reactToRoom.OnRoomLoaded(this, _rnd);
        }

       
    }

    [Serializable]
    public class Doors
    {
        public Door Left;
        public Door Right;
        public Door Forward;
        public Door Back;

        public int rotationsDone;

        /// <summary>
        /// Rotates the doors one step: the door at index 0 moves to the end, so Left takes
        /// Forward's door, Forward takes Right's, Right takes Back's, and Back takes the old Left.
        /// </summary>
        public void ShiftDoors(bool _right)
        {
            var copy = GetDoorList();
            var first = copy[0];
            copy.RemoveAt(0);
            copy.Insert(copy.Count, first);

            Left = copy[0];
            Forward = copy[1];
            Right = copy[2];
            Back = copy[3];
        }

        /// <summary>
        /// The mapping is 0 Left, 1 Forward, 2 Right, 3 Back; any other index returns null.
        /// </summary>
        public Door GetDoor(int _index)
        {
            switch (_index)
            {
                case 0:
                    return Left;
                case 1:
                    return Forward;
                case 2:
                    return Right;
                case 3:
                    return Back;
            }

            return null;
        }

        /// <summary>
        /// Returns the door two steps from _index in the GetDoor order, so 0 gives Right and 1
        /// gives Back.
        /// </summary>
        public Door GetDoorOpposite(int _index)
        {
            switch (_index)
            {
                case 2:
                    return Left;
                case 3:
                    return Forward;
                case 0:
                    return Right;
                case 1:
                    return Back;
            }

            return null; 
        }

        public Door[] GetDoorArray()
        {
            return new Door[] { Left, Forward, Right, Back };
        }

        public List<Door> GetDoorList()
        {
            return new List<Door> { Left, Forward, Right, Back };
        }

        public Vector3[] GetDoorLocations()
        {
            
            var doorLocations = new List<Vector3>();

            foreach (var door in GetDoorArray())
            {
                if (door != null)
                {
                    doorLocations.Add(door.transform.position);

                }
                else
                {
                    // A missing door keeps its slot at negative infinity, so indices still match
                    // GetDoor and its distance from any point is infinite.
                    doorLocations.Add(Vector3.negativeInfinity);
                }
                
            }
            
            return doorLocations.ToArray();
            
        }

        public Door GetClosestDoor(Vector3 _position)
        {
            var doorLocations = GetDoorLocations();

            // Only a strictly smaller distance is chosen, so infinite slots are never picked; if
            // all four doors are missing, the index stays -1 and GetDoor returns null.
            var selectedIndex = -1;
            var selectedDistance = Mathf.Infinity;

            for (var i = 0; i < doorLocations.Length; i++)
            {
                var distance = Vector3.Distance(_position, doorLocations[i]);
                
                if (distance < selectedDistance)
                {
                    selectedDistance = distance;
                    selectedIndex = i;
                }
            }
            
            return GetDoor(selectedIndex);
        }
    }
   

    private void GenerateNavMesh()
    {
        // Moves the room root to IgnoreNavigation, then bakes from physics colliders on the first
        // child's children that are in Config.collisionMask.
        gameObject.layer = LayerMask.NameToLayer("IgnoreNavigation");
        
        navMeshSurface = transform.GetChild(0).gameObject.AddComponent<NavMeshSurface>();
        navMeshSurface.useGeometry = NavMeshCollectGeometry.PhysicsColliders;
        navMeshSurface.collectObjects = CollectObjects.Children;
        navMeshSurface.layerMask = Config.collisionMask;
        navMeshSurface.BuildNavMesh();
    }
    
    public void OnGenerationDone()
    {
        // Rooms with spawners get a navmesh unless they are gauntlets, and a boss room gets one
        // even without spawners. Any other room without spawners is not baked.
        if (enemySpawners != 0 && roomType != RoomType.Gauntlet)
        {
            GenerateNavMesh();
        }

        else if (roomType == RoomType.Boss)
        {
            GenerateNavMesh();
        }
        
        DistributeEvent(ERoomEvent.GenerationDone);

        // Hidden only after the bake and the broadcast; OnPlayerEnter shows it again.
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public void OnSpawnerLoaded()
    {
        enemySpawners++;
    }

    public void OnSpawnerDestroyed()
    {
        enemySpawners --;
        CheckRoomState();
    }

    public void OnPlayerEnter(Player _player)
    {
        transform.GetChild(0).gameObject.SetActive(true);
        
        if(roomType == RoomType.Boss)
        {

            // A boss room with spawners starts combat at once, without waiting for the player to
            // pass a door. Without spawners, it sends only Entered, and only once the player is
            // through.
            if (enemySpawners > 0)
            {
                DistributeEvent(ERoomEvent.Entered);
                DistributeEvent(ERoomEvent.CombatStart);
                return;
            }
            
            StartCoroutine(checkPlayerEntry(_player, () => { DistributeEvent(ERoomEvent.Entered); }));
            return; 
        }
        
        // Other rooms wait until the player has crossed the nearest door, then send Entered, plus
        // CombatStart and the door sound if any spawner remains.
        StartCoroutine(checkPlayerEntry(_player, () =>
        {
            DistributeEvent(ERoomEvent.Entered);
            if (enemySpawners > 0)
            {
                DistributeEvent(ERoomEvent.CombatStart);
                GetModule<Module_Sound>().PlayEnvSound(Assets.doorClose);

            }
        }));
        

    }

    public void OnPlayerExit(Player _player)
    {
        transform.GetChild(0).gameObject.SetActive(false);
        
        DistributeEvent(ERoomEvent.Exited);
    }

    private IEnumerator checkPlayerEntry(Player _player, System.Action _entered)
    {
        // The nearest door sets the threshold. With door forward (0,0,1) at z 10, a player at z 8
        // gives a dot of 2, so they are walked to walkPoint; at z 11 the dot is -1 and the entry
        // callback runs.
        var getClosestDoor = doors.GetClosestDoor(_player.transform.position);

        if (getClosestDoor == null)
        {
            Debug.Log("Could not find any doors..");
            yield break;
        }
        
        var targetPosition = getClosestDoor.walkPoint.position;
        var doorPosition = getClosestDoor.transform.position;

        if (Vector3.Dot(getClosestDoor.transform.forward,
            doorPosition - _player.transform.position) > 0f)
        {
            _player.WalkTo(targetPosition);
        }

        // A dot of exactly zero does not count: the player must be strictly past the door's plane.
        yield return new WaitUntil(() => Vector3.Dot(getClosestDoor.transform.forward,
            doorPosition - _player.transform.position) < 0f);

        
        _entered();
    }

    
    /// <summary>
    /// Called each time a spawner finishes. At zero or below, it waits 0.25 seconds, stops the
    /// music, plays the clear and door sounds, and broadcasts CombatEnd.
    /// </summary>
    private void CheckRoomState()
    {
        if (enemySpawners <= 0)
        {
            StartCoroutine(CoroutineUtils.WaitForSeconds(() =>
            {
                GetModule<Module_Sound>().StopMusic();
                GetModule<Module_Sound>().PlayEnvSound(Assets.onRoomClear);
                GetModule<Module_Sound>().PlayEnvSound(Assets.doorClose);
                DistributeEvent(ERoomEvent.CombatEnd);
            }, .25f));
        }
    }

    /// <summary>
    /// Broadcasts CombatStart for true and CombatEnd for false, bypassing the spawner count.
    /// </summary>
    public void ForceStartCombat(bool _force)
    {
        if (_force)
        {
            DistributeEvent(ERoomEvent.CombatStart);

        }
        else
        {
            DistributeEvent(ERoomEvent.CombatEnd);
        }
    }

    private void DistributeEvent(ERoomEvent _event)
    {
        // Count is read on every pass, so listeners added through AddListener during a broadcast
        // still receive that same event.
        for (var i = 0; i < roomObjects.Count; i++)
        {
            roomObjects[i].OnRoomEvent(_event, new IntVector2(gridX, gridY), roomType);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            OnPlayerEnter(other.gameObject.GetComponent<Player>());
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            OnPlayerExit(other.gameObject.GetComponent<Player>());
        }
    }

    public void AddListener(IReactToRoom _interface)
    {
        roomObjects.Add(_interface);
    }
}
