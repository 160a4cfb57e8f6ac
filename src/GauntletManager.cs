/*
 * Runs a gauntlet room: the player entering its trigger starts combat, and looting the child
 * Powerup hides the room, shows an alternate area and spawns its enemy waves. Waves activate one
 * after another, ten seconds apart. Once every enemy they spawned has died, the room returns, the
 * player is moved to the item's spot, the reward is shown and combat ends. OnRoomLoaded must run
 * before the trigger fires, because it supplies the room reference.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;

public class GauntletManager : AppBase, IReactToRoom, IReactToItem
{    
    private Room room;
    
    [SerializeField] private GameObject otherRealm;

    [SerializeField] private GameObject reward;

    private Powerup item;

    private bool enteredGauntlet;

    private NavMeshSurface navMeshSurface;
    [SerializeField] private Transform[] waves;

    private Module_Sound moduleSound;
    
    [SerializeField] AudioClip darkRumble;

    private void Awake()
    {
        moduleSound = GetModule<Module_Sound>();
        
        item = GetComponentInChildren<Powerup>();
        // Registers for OnLooted; the item stays hidden until the room sends Entered.
        item.AddListenter(this);
        item.gameObject.SetActive(false);

    }
 
    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !enteredGauntlet)
        {
            enteredGauntlet = true;

            // Detaches from its parent, so if this object sits under the room, disabling the room
            // in OnLooted leaves it active and its SpawnWaves coroutine running.
            gameObject.transform.SetParent(null);
            
            GetModule<Module_Sound>().PlayEnvSound(Assets.doorClose);
            room.ForceStartCombat(true);
        }
    }

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        room = _room;
        item.OnRoomLoaded(_room, _rnd);
    }

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        if (_event == ERoomEvent.Entered && !enteredGauntlet)
        {
            item.gameObject.SetActive(true);
        }

        if (_event == ERoomEvent.GenerationDone)
        {
            // Includes inactive children in the search and bakes the navmesh before otherRealm and
            // reward are hidden.
            navMeshSurface = GetComponentInChildren<NavMeshSurface>(true);
            navMeshSurface.BuildNavMesh();
            otherRealm.gameObject.SetActive(false);
            reward.gameObject.SetActive(false);
        }

    }

    public void OnLooted()
    {
        otherRealm.gameObject.SetActive(true);
        room.gameObject.SetActive(false);
        
        
        GetModule<Module_Sound>().PlayMusic(darkRumble);
        StartCoroutine(SpawnWaves());
    }

    public IEnumerator SpawnWaves()
    {
        // Counts the enemies still alive across all waves: each spawn adds one and each death
        // callback removes one, so zero means every wave is cleared.
        var totalSpawns = 0;
        for (int i = 0; i < waves.Length; i++)
        {
            waves[i].gameObject.SetActive(true);

            var spawnWave = waves[i].GetComponentsInChildren<EnemySpawner>();
            for (int j = 0; j < spawnWave.Length; j++)
            {
                spawnWave[j].SpawnEnemyFromSetup(() => totalSpawns--, otherRealm.transform);
                totalSpawns++;
            }

            // The wait also follows the last wave, so with three waves the activations happen at
            // 0, 10 and 20 seconds, and the alive check begins at 30.
            yield return new WaitForSeconds(10);
        }


        while (totalSpawns != 0)
        {
            yield return new WaitForSeconds(1);
        }
        
        yield return new WaitForSeconds(2);
        room.gameObject.SetActive(true);

        // The player is put at the item's position because the room reappears around them while
        // they were in the other realm.
        GetModule<Module_PlayerContext>().GetPlayer().transform.position = item.transform.position;
        
        otherRealm.gameObject.SetActive(false);
        reward.gameObject.SetActive(true);

        moduleSound.PlayEnvSound(Assets.onRoomClear);
        yield return new WaitForSeconds(1.5f);
        moduleSound.PlayEnvSound(Assets.doorClose);
        
        room.ForceStartCombat(false);
    }
}
