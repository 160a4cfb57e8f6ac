using UnityEngine;

/// <summary>
/// A scene reference kept in data as the scene's name; converts to and from string.
/// </summary>
[System.Serializable]
public class SceneField
{
    [SerializeField]
    private string sceneName = string.Empty;

    public string SceneName => sceneName;

    public SceneField() { }

    public SceneField(string _sceneName)
    {
        sceneName = _sceneName;
    }

    public static implicit operator string(SceneField _sceneField)
    {
        return _sceneField == null ? null : _sceneField.sceneName;
    }

    public static implicit operator SceneField(string _sceneName)
    {
        return new SceneField(_sceneName);
    }

    public override string ToString()
    {
        return sceneName;
    }
}
