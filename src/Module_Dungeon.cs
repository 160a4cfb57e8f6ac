/*
 * A module that holds the current run's dungeon state and loads scenes for it. LoadDungeon copies
 * in a configuration and resolves its scene identifier against the inspector dungeon list.
 * RestartDungeon resets to the first list entry at floor zero, with monster values of one and an
 * empty seed. NextDungeon raises the floor and reloads the same scene, and ExitDungeon stores a
 * history record and loads the hub scene. Delayed loads run as coroutines on the module manager's
 * instance, because a ScriptableObject cannot run coroutines itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "Module Dungeon", menuName = "Masked/Modules/Dungeon")]
[System.Serializable]
public class Module_Dungeon : AppModule
{
    [Serializable]
    public struct DungeonConfiguration
    {
        /// <summary>
        /// An index into the dungeons array, not a scene name.
        /// </summary>
        public int sceneIdentifier;
        public int floor;
        public int monsterMultiplier;
        public int monsterLevel;
        public string seed;

        public DungeonConfiguration(int _sceneIdentifier, int _floor, int _monsterMultiplier, int _monsterLevel, string _seed)
        {
            sceneIdentifier = _sceneIdentifier;
            floor = _floor;
            monsterMultiplier = _monsterMultiplier;
            monsterLevel = _monsterLevel;
            seed = _seed;
        }
    }

    [Serializable]
    public struct DungeonHistoryInfo
    {
        public int floor;
        public int time;

        public int goldRetrieved;
        public int expRetrieved;

        public string seed;
    }

    /// <summary>
    /// Holds the last record passed to ExitDungeon, as returned by GetDungeonHistoryInfo.
    /// </summary>
    private DungeonHistoryInfo progressionData;

    [Serializable]
    public class DungeonData
    {
        public SceneField scenePath;
        public string dungeonName;
    }

    [SerializeField] private DungeonData[] dungeons;

    private int floor = 0;
    private int dungeonID = 0;
    private string dungeonName;
    private string sceneIndentifier = string.Empty;

    private int monsterMultiplier = 1;
    private int monsterLevel = 1;
    private string seed = string.Empty;

    public DungeonHistoryInfo GetDungeonHistoryInfo()
    {
        return progressionData;
    }

    public string SceneIndentifier { get => sceneIndentifier; }
    public int MonsterMultiplier { get => monsterMultiplier; }
    public int MonsterLevel { get => monsterLevel; }
    public string Seed { get => seed; }
    public int Floor { get => floor; }
    public int DungeonID { get => dungeonID; }
    public string DungeonName { get => dungeonName; }

    protected override void OnModuleInitialized()
    {
        string _data = PlayerPrefs.GetString("Masked_DungeonInfo");
    }

    public void ExitDungeon(DungeonHistoryInfo _info)
    {
        progressionData = _info;

        ModuleManager.instance.StartCoroutine(LoadSceneAsync("Hub2"));
    }

    private IEnumerator LoadSceneAsync(string _identifier)
    {
        // Waits half a second in scaled time, then starts a single-mode load, which replaces every
        // open scene.
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadSceneAsync(_identifier, LoadSceneMode.Single);
    }

    public void NextDungeon()
    {
        // Loads at once with no delay and keeps the seed and monster values. It needs LoadDungeon
        // or RestartDungeon to have set the scene identifier first.
        floor += 1;

        SceneManager.LoadSceneAsync(sceneIndentifier, LoadSceneMode.Single);
    }

    public void LoadDungeon(DungeonConfiguration _data, bool _loop = true)
    {
        dungeonID = _data.sceneIdentifier;
        // An identifier outside the dungeons array throws here, after dungeonID has already been
        // assigned.
        sceneIndentifier = dungeons[_data.sceneIdentifier].scenePath;
        dungeonName = dungeons[_data.sceneIdentifier].dungeonName;

        monsterMultiplier = _data.monsterMultiplier;
        monsterLevel = _data.monsterLevel;
        seed = _data.seed;

        floor = _data.floor;

        ModuleManager.instance.StartCoroutine(LoadSceneAsync(sceneIndentifier));
    }

    public void RestartDungeon()
    {
        // Start at first dungeon floor:
        sceneIndentifier = dungeons[0].scenePath;
        monsterMultiplier = 1;
        monsterLevel = 1;

        // First floor
        floor = 0;

        // Reset seed:
        seed = string.Empty;

        ModuleManager.instance.StartCoroutine(LoadSceneAsync(sceneIndentifier));
    }

    public string RandomizeSeed()
    {
        string charCollection = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        // Builds an eight-character seed from uppercase letters and digits, stores it as the
        // current seed and returns it.
        seed = RandomUtils.Random(charCollection, 8);

        return seed;
    }
}
