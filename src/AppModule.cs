using UnityEngine;

/// <summary>
/// Base of the modules: data assets under Resources/Modules that ModuleManager loads, initializes
/// and tells about scene changes.
/// </summary>
public class AppModule : ScriptableObject
{
    [SerializeField]
    private bool forcePersistent;

    /// <summary>
    /// ModuleManager keeps only persistent modules in its list.
    /// </summary>
    public bool ForcePersistent => forcePersistent;

    public void Initialize()
    {
        OnModuleInitialized();
    }

    public void SceneChanged(string _lastScene, string _currentScene)
    {
        OnSceneChanged(_lastScene, _currentScene);
    }

    protected virtual void OnModuleInitialized()
    {
    }

    protected virtual void OnSceneChanged(string _lastScene, string _currentScene)
    {
    }
}
