/*
 * Forwards each room event to the matching inspector-configured UnityEvent. Event values with no
 * matching case do nothing, and OnRoomLoaded ignores its room and random.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class RoomAction : MonoBehaviour, IReactToRoom
{
    [SerializeField] private UnityEvent OnRoomEntered;
    [SerializeField] private UnityEvent OnRoomExit;
    [SerializeField] private UnityEvent OnCombatStart;
    [SerializeField] private UnityEvent OnCombatStop;
    [SerializeField] private UnityEvent OnGenerationDone;

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
    }

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        switch (_event)
        {
            case ERoomEvent.Entered:
                OnRoomEntered.Invoke();
                break;
            case ERoomEvent.Exited:
                OnRoomExit.Invoke();
                break;
            case ERoomEvent.CombatStart:
                OnCombatStart.Invoke();
                break;
            case ERoomEvent.CombatEnd:
                OnCombatStop.Invoke();
                break;
            case ERoomEvent.GenerationDone:
                OnGenerationDone.Invoke();
                break;
        }
    }
}
