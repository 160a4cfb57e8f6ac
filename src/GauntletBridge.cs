/*
 * Slides the bridge along its right axis by closedOffset over one second when combat starts, and
 * back to the position recorded at that moment when combat ends. The closed flag keeps a repeated
 * CombatStart from recording the already moved position as the start.
 */
using DG.Tweening;
using UnityEngine;

public class GauntletBridge : MonoBehaviour, IReactToRoom
{
    [SerializeField] private float closedOffset;
    
    private Vector3 startPosition;

    private bool closed;
    
    public void OnRoomLoaded(Room _room, System.Random _rnd) {}

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        if (_event == ERoomEvent.CombatStart && !closed)
        {
            closed = true;
            startPosition = transform.position;
            transform.DOMove(transform.position + transform.right * closedOffset, 1);
        }
        if(_event == ERoomEvent.CombatEnd)
        {
            closed = false;
            transform.DOMove(startPosition, 1);
        }
    }
}
