using UnityEngine;

/// <summary>
/// A room's door: where warps land (center), where the player is walked to on entry (walkPoint),
/// the look of the room behind it, its warp target and whether it is shown as a wall.
/// </summary>
public class Door : AppBase
{
    /// <summary>
    /// Where a warp through the neighbouring door lands.
    /// </summary>
    public Transform center;

    /// <summary>
    /// Inside the room, past the door; Room walks an entering player here.
    /// </summary>
    public Transform walkPoint;

    [SerializeField]
    private GameObject doorObject;
    [SerializeField]
    private GameObject wallObject;
    [SerializeField, Tooltip("Renderers that take the treasure or boss door material; empty: every renderer of the door object.")]
    private Renderer[] doorRenderers;

    /// <summary>
    /// Doors to treasure and boss rooms take their own material; others keep theirs.
    /// </summary>
    public void SetType(RoomType _type)
    {
        Material material = null;

        switch (_type)
        {
            case RoomType.Treasure:
                material = Assets.material_TreasureDoor;
                break;
            case RoomType.Boss:
                material = Assets.material_BossDoor;
                break;
        }

        if (material == null)
        {
            return;
        }

        Renderer[] renderers = GetDoorRenderers();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != null)
            {
                renderers[i].material = material;
            }
        }
    }

    /// <summary>
    /// Hands the target to the door's TeleportVolume.
    /// </summary>
    public void SetWarpTarget(Transform _target)
    {
        TeleportVolume teleportVolume = GetComponentInChildren<TeleportVolume>(true);
        if (teleportVolume == null)
        {
            Debug.LogFormat("Door {0} has no TeleportVolume", gameObject.name);
            return;
        }

        teleportVolume.SetWarpPoint(_target);
    }

    /// <summary>
    /// Shows the wall instead of the door, or the door again.
    /// </summary>
    public void ChangeToWall(bool _isWall)
    {
        if (doorObject != null)
        {
            doorObject.SetActive(!_isWall);
        }

        if (wallObject != null)
        {
            wallObject.SetActive(_isWall);
        }
    }

    private Renderer[] GetDoorRenderers()
    {
        if (doorRenderers != null && doorRenderers.Length > 0)
        {
            return doorRenderers;
        }

        GameObject root = doorObject != null ? doorObject : gameObject;
        return root.GetComponentsInChildren<Renderer>(true);
    }
}
