/*
 * Base for room traps: each hides itself when its room loads and reappears when the room sends
 * Entered. Subclasses implement OnToggleTrap to start or stop the trap.
 */
using System;
using UnityEngine;

public abstract class TrapBase : MonoBehaviour , IReactToRoom
{
    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        gameObject.SetActive(false);
    }

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        if (_event == ERoomEvent.Entered)
        {
            gameObject.SetActive(true);
        }
    }

    public abstract void OnToggleTrap(bool  _toggle);
}
