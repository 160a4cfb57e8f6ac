/*
 * Spawns copies of an enemy prefab at this object's position, each appearing after a random delay
 * and a particle burst sized to the prefab's capsule collider. When room-based, Room first calls
 * OnRoomLoaded, which picks a count and registers the spawner with the room. CombatStart then
 * spawns that many enemies, each death lowers the count, and the last death reports back to the
 * room. SpawnEnemyFromSetup and SpawnEnemy spawn one enemy on request and pass its death to the
 * caller's callback instead.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;

public class EnemySpawner : AppBase, IReactToRoom
{
    [SerializeField] private bool roomBased = true;


    [SerializeField, AssetList(Path = "Prefabs/Enemies/"), InlineEditor(InlineEditorModes.LargePreview)]
    private EnemyBase enemyTemplate;
    private Room room;

    [MinMaxSlider(0, 5), SerializeField] private Vector2 spawnTime = new Vector2(0, 1);

    private ParticleSystem spawnEffect;
    private Vector3 spawnScale;

    private int totalSpawnedEnemies;

    private void Start()
    {
        // The first child is assumed to hold the spawn ParticleSystem; SpawnEnemyCoroutine plays
        // and scales it for every spawn.
        spawnEffect = transform.GetChild(0).GetComponent<ParticleSystem>();

        // Snaps the spawner onto the nearest NavMesh point within 1 unit; if none is found, the
        // position stays as placed.
        if (NavMesh.SamplePosition(transform.position, out var hit, 1, NavMesh.AllAreas))
        {
            transform.position = hit.position;
        }
    }

    private void OnValidate()
    {
        if (enemyTemplate != null && roomBased)
            gameObject.name = $"Spawner_{enemyTemplate.name}";
    }


    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        if (!roomBased) return;
        
        // The count is 1 plus a random value in [0, Floor), capped at 4. On floor 3, Next(0,3)
        // gives 0 to 2, so 1 to 3 enemies; on floor 0 or 1, Next returns 0, so exactly one.
        totalSpawnedEnemies = Mathf.Clamp(1 + (_rnd.Next(0, GetModule<Module_Dungeon>().Floor)), 0, 4);
        room = _room;
        // Raises the room's spawner counter once; this spawner lowers it again only when its own
        // enemies are all dead.
        _room.OnSpawnerLoaded();
    }
    
    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        switch (_event)
        {
            case ERoomEvent.Entered:
                break;
            case ERoomEvent.Exited:
                break;
            case ERoomEvent.CombatStart:
                if (enemyTemplate == null) return;

                for (var i = 0; i < totalSpawnedEnemies; i++)
                {
                    var enemy = Instantiate(enemyTemplate, transform.position, default(Quaternion));
                    enemy.gameObject.SetActive(false);

                    // Every death decrements totalSpawnedEnemies, so after CombatStart the field
                    // counts the enemies still alive.
                    enemy.OnDestroyed += () => OnEnemyDeath();

                    StartCoroutine(SpawnEnemyCoroutine(enemy.gameObject));

                }

                break;
            case ERoomEvent.CombatEnd:
                break;
        }
    }

    private void OnEnemyDeath()
    {
        totalSpawnedEnemies--;
        if (totalSpawnedEnemies <= 0)
        {
            room.OnSpawnerDestroyed();
        }

    }

    public void SpawnEnemyFromSetup(System.Action _deathCallBack, Transform customParent = null)
    {
        EnemyBase enemy;
        if (customParent == null)
        {
            enemy = Instantiate(enemyTemplate, transform.position, default(Quaternion));
        }
        else
        {
            enemy = Instantiate(enemyTemplate, customParent);
        }

        enemy.gameObject.SetActive(false);

        enemy.OnDestroyed += () => _deathCallBack.Invoke();
        StartCoroutine(SpawnEnemyCoroutine(enemy.gameObject));
    } 
    
    public void SpawnEnemy(EnemyBase _template,System.Action _deathCallBack)
    {
        var enemy = Instantiate(_template, transform.position, default(Quaternion));

        enemy.gameObject.SetActive(false);

        enemy.OnDestroyed += () => _deathCallBack.Invoke();

        // Stored because SpawnEnemyCoroutine sizes the spawn effect from enemyTemplate's collider,
        // not from the spawned instance.
        enemyTemplate = _template;
        StartCoroutine(SpawnEnemyCoroutine(enemy.gameObject));
    } 


    /// <summary>
    /// The enemy stays inactive through a random wait within spawnTime and a further half second
    /// while the effect plays. The effect scale is 2.5 times the template's capsule radius, so a
    /// radius of 0.4 gives scale 1.
    /// </summary>
    private IEnumerator SpawnEnemyCoroutine(GameObject _enemyReference)
    {
        yield return new WaitForSeconds(Random.Range(spawnTime.x, spawnTime.y));

        spawnEffect.Play();
        
        spawnScale = Vector3.one * (enemyTemplate.GetComponent<CapsuleCollider>().radius * 2.5f);
        spawnEffect.transform.localScale = spawnScale;
        
        yield return new WaitForSeconds(.5f);
        
        GetModule<Module_Sound>().PlayEnvSound(Assets.sound_endspawn);

        // An enemy created under customParent keeps the prefab's local position, so it is moved
        // onto the spawner before activation.
        _enemyReference.transform.position = transform.position;
        _enemyReference.gameObject.SetActive(true);
    }
}
