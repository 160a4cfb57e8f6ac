/*
 * Keeps one persistent object that holds the app's modules. Before the first scene loads, it
 * creates that object, loads every module asset under Resources/Modules, lists those marked
 * ForcePersistent, and initializes every loaded asset. On each active-scene change, it stops its
 * own coroutines and passes the previous and new scene names to the listed modules.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModuleManager : MonoBehaviour
{
    [SerializeField]
    public List<AppModule> modules = new List<AppModule>();
    public static ModuleManager instance = null;
    private static string lastScene;

    /// <summary>
    /// Matches the exact runtime type, so a subclass of T is not returned; gives null when nothing
    /// matches.
    /// </summary>
    public T GetModule<T>() where T : AppModule
    {
        for (int i = 0; i < modules.Count; i++)
        {
            if (modules[i].GetType() == typeof(T))
            {
                return modules[i] as T;
            }
        }

        return null;
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void OnBeforeSceneLoadRuntimeMethod()
	{
        if (instance == null)
        {
            GameObject _obj = new GameObject();
            instance = _obj.AddComponent<ModuleManager>();
            GameObject.DontDestroyOnLoad(_obj);

            AppModule[] loadModules = Resources.LoadAll<AppModule>("Modules");
            
            for (int i = 0; i < loadModules.Length; i++)
            {
                // Only persistent modules are listed, so only they receive scene changes and can
                // be found by GetModule; the rest are still initialized below.
                if(loadModules[i].ForcePersistent)
                {
                    instance.modules.Add(loadModules[i]);
                }
            }

            for (int i = 0; i < loadModules.Length; i++)
            {
                loadModules[i].Initialize();
            }
        }

        // This subscription sits outside the null check, so it is added each time the method runs.
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += OnSceneChanged;
    }

    private static void OnSceneChanged(UnityEngine.SceneManagement.Scene _previousScene, UnityEngine.SceneManagement.Scene _newScene)
    {
        instance.StopAllCoroutines();

        for (int i = 0; i < instance.modules.Count; i++)
		{
            // lastScene is null on the first change, because it is only set after this loop.
            instance.modules[i].SceneChanged(lastScene, _newScene.name);
        }

        lastScene = _newScene.name;
    }
}
