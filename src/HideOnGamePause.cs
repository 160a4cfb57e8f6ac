/*
 * Shows or hides its object on pause. It is hidden while paused, or, with showOnPause, shown only
 * while paused.
 */
using UnityEngine;

public class HideOnGamePause : AppBase, IPlayerPause
{
    [SerializeField]
    bool showOnPause;

    public void OnPlayerPaused(bool _set)
    {
        if (showOnPause)
        {
            _set = !_set;
        }

        gameObject.SetActive(!_set);
    }
}
