/*
 * A module that applies graphics options, keeps them as one JSON string in PlayerPrefs and pushes
 * each change to registered listeners. On initialization it records the display's current
 * resolution as the base for scaling. It then reloads the saved settings and reapplies them
 * through the same setters used at runtime, which also rewrite the save. Listeners are cleared on
 * every scene change, so objects must register again in each scene. RequestUpdate lets one
 * listener pull all current values at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

[CreateAssetMenu(fileName = "Module GameSettings", menuName = "Masked/Modules/GameSettings")]
[System.Serializable]
public class Module_GameSettings : AppModule
{
    /// <summary>
    /// Fields default to zero, which means Ultra textures, antialiasing off, full resolution and no
    /// FPS display.
    /// </summary>
    public class GameSettingData
    {
        public int antiAliasing;
        public int textureResolution;
        public int screenResolutionScaling;
        public bool displayFPS;
    };

    private GameSettingData data = new GameSettingData();

    private List<IListenToSettings> listeners;

    private Vector2Int baseResolution;

    public Vector2Int BaseResolution { get => baseResolution; }

    public void RequestUpdate(IListenToSettings _listener)
    {
        // Update listener with setting values
        _listener.OnScreenResolutionChanged(data.screenResolutionScaling);
        _listener.OnShowFPS(data.displayFPS);

        _listener.OnAntiAliasingChanged(data.antiAliasing);
        _listener.OnTextureResolutionChanged(data.textureResolution);
    }

    protected override void OnModuleInitialized()
    {
        listeners = new List<IListenToSettings>();
        // Captured once, so every later scaling is a fraction of this size, not of the current
        // window.
        baseResolution = new Vector2Int(Screen.currentResolution.width, Screen.currentResolution.height);

        string json = PlayerPrefs.GetString("Masked_Settings");

        if (!string.IsNullOrEmpty(json))
        {
            data = JsonUtility.FromJson<GameSettingData>(json);

            // Each setter also notifies listeners (the list is still empty here) and saves again.
            SetTextureResolution(data.textureResolution);
            SetAntiAliasing(data.antiAliasing);
            int _scaling = data.screenResolutionScaling;
            // Zeroing first gets past SetScreenResolution's early return for an unchanged value,
            // so the saved scale is actually applied. A saved value of 0 still returns early and
            // leaves the window as it is.
            data.screenResolutionScaling = 0;
            SetScreenResolution(_scaling);
        }
    }

    protected override void OnSceneChanged(string _lastScene, string _currentScene)
    {
        if (listeners != null)
            listeners.Clear();
    }

    public void AddListener(IListenToSettings _listener)
    {
        // Creates the list on first use, so registration also works before initialization.
        if (listeners == null)
            listeners = new List<IListenToSettings>();

        listeners.Add(_listener);
    }

    public void SetTextureResolution(int _option)
    {
        // (0, 1, 2)
        // 0 = Ultra
        // 1 = High
        // 2 = Low

        switch (_option)
        {
            // Each step drops one mip level; for example, option 1 draws a 1024 texture at 512.
            // Unknown options leave the limit as it is but are still stored, broadcast and saved.
            case 0:
                {
                    QualitySettings.masterTextureLimit = 0;
                    break;
                }
            case 1:
                {
                    QualitySettings.masterTextureLimit = 1;
                    break;
                }
            case 2:
                {
                    QualitySettings.masterTextureLimit = 2;
                    break;
                }
        }

        data.textureResolution = _option;

        for (int i = 0; i < listeners.Count; i++)
        {
            listeners[i].OnTextureResolutionChanged(_option);
        }

        Save();
    }

    public void SetAntiAliasing(int _option)
    {
        // (0, 1, 2, 3)
        // 0 = Disabled
        // 1 = 2x MSAA
        // 2 = 4x MSAA
        // 3 = 8x MSAA

        switch (_option)
        {
            // Any option outside 0 to 3 keeps the current MSAA level but is still stored and
            // saved.
            case 0:
                {
                    QualitySettings.antiAliasing = 0;
                    break;
                }
            case 1:
                {
                    QualitySettings.antiAliasing = 2;
                    break;
                }
            case 2:
                {
                    QualitySettings.antiAliasing = 4;
                    break;
                }
            case 3:
                {
                    QualitySettings.antiAliasing = 8;
                    break;
                }
        }

        data.antiAliasing = _option;

        for (int i = 0; i < listeners.Count; i++)
        {
            listeners[i].OnAntiAliasingChanged(_option);
        }

        Save();
    }

    public void SetDisplayFPS(bool _set)
    {
        data.displayFPS = _set;

        for (int i = 0; i < listeners.Count; i++)
        {
            listeners[i].OnShowFPS(_set);
        }

        Save();
    }

    public void SetScreenResolution(int _resolution)
    {
        // Repeating the current option does nothing, so there is no scaling, notification or save.
        if (_resolution == data.screenResolutionScaling)
            return;

        switch (_resolution)
        {
            // Options 0 to 3 use full, three-quarter, half and quarter of the base size, always
            // fullscreen. Casting to int truncates; for example, base 1920x1080 at option 1 gives
            // 1440x810.
            case 0:
                Screen.SetResolution(baseResolution.x, baseResolution.y, true);
                break;
            case 1:
                Screen.SetResolution((int)(baseResolution.x * .75f), (int)(baseResolution.y * .75f), true);
                break;
            case 2:
                Screen.SetResolution((int)(baseResolution.x * .5f), (int)(baseResolution.y * .5f), true);
                break;
            case 3:
                Screen.SetResolution((int)(baseResolution.x * .25f), (int)(baseResolution.y * .25f), true);
                break;
        }

        data.screenResolutionScaling = _resolution;

        for (int i = 0; i < listeners.Count; i++)
        {
            listeners[i].OnScreenResolutionChanged(_resolution);
        }

        Save();
    }

    private void Save()
    {
        // Writes every option together under the same key that OnModuleInitialized reads.
        PlayerPrefs.SetString("Masked_Settings", JsonUtility.ToJson(data));
    }
}
