/*
 * Trigger that warps the player to a target transform. It is armed only while the player is in
 * this volume's room and no combat is running. The room system toggles it through OnRoomEvent, and
 * SetWarpPoint can replace the target at runtime.
 */
using UnityEngine;

public class TeleportVolume : MonoBehaviour, IReactToRoom
{
    [SerializeField]
    private Transform targetPosition;

    /// <summary>
    /// Starts off, so nothing teleports until the room reports Entered.
    /// </summary>
    private bool teleportEnabled = false;

    public void SetWarpPoint(Transform _point)
    {
        targetPosition = _point;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(targetPosition != null && teleportEnabled)
        {
            if(other.CompareTag("Player"))
            {
                Player _player = other.GetComponent<Player>();

                // Both the Player tag and a Player component are required before warping.
                if(_player != null)
                {
                    other.GetComponent<Player>().Warp(targetPosition.transform.position, true, 0.55f);
                }
            }
        }
    }

    public void OnRoomLoaded(Room _room, System.Random _rnd) { }


    /// <summary>
    /// Combat disarms the volume and its end re-arms it; events not listed leave the state
    /// unchanged.
    /// </summary>
    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        switch (_event)
        {
            case ERoomEvent.Entered:
                teleportEnabled = true;
                break;
            case ERoomEvent.Exited:
                teleportEnabled = false;
                break;
            case ERoomEvent.CombatStart:
                teleportEnabled = false;
                break;
            case ERoomEvent.CombatEnd:
                teleportEnabled = true;
                break;
        }
    }
}
