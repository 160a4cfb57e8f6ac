using System.Collections;
using UnityEngine;
using CielaSpike;

/// <summary>
/// Base of the game's behaviours: reaches the modules through ModuleManager and the shared Assets
/// and Config data, loaded once from Resources.
/// </summary>
public class AppBase : MonoBehaviour
{
    private static Resources_Assets assets;
    private static Resources_Config config;

    /// <summary>
    /// The Resources asset named "Assets"; loaded again once the cached one has been destroyed.
    /// </summary>
    public static Resources_Assets Assets
    {
        get
        {
            if (assets == null)
            {
                assets = Resources.Load<Resources_Assets>("Assets");
            }

            return assets;
        }
    }

    /// <summary>
    /// The Resources asset named "Config"; loaded again once the cached one has been destroyed.
    /// </summary>
    public static Resources_Config Config
    {
        get
        {
            if (config == null)
            {
                config = Resources.Load<Resources_Config>("Config");
            }

            return config;
        }
    }

    /// <summary>
    /// The module of type T held by ModuleManager, or null when there is none.
    /// </summary>
    protected T GetModule<T>() where T : AppModule
    {
        if (ModuleManager.instance == null)
        {
            Debug.LogFormat("No ModuleManager to get {0} from", typeof(T).Name);
            return null;
        }

        return ModuleManager.instance.GetModule<T>();
    }

    /// <summary>
    /// Runs the routine through Thread Ninja, so it may jump between a background thread and Unity.
    /// </summary>
    public Coroutine StartCoroutineAsync(IEnumerator _routine)
    {
        // Called on the MonoBehaviour type so the Thread Ninja extension is used, not this member.
        MonoBehaviour behaviour = this;
        return behaviour.StartCoroutineAsync(_routine);
    }
}
