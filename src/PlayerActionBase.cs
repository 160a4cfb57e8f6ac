using UnityEngine;

/// <summary>
/// A player move (attack, roll, dash...) kept as a data asset, so upgrades can swap it.
/// </summary>
public abstract class PlayerActionBase : ScriptableObject
{
    /// <summary>
    /// Starts the action on the player towards _direction (the camera-relative input, zero when
    /// standing still); _onDone runs when it is over.
    /// </summary>
    public abstract void Execute(Player _player, Vector3 _direction, System.Action _onDone);

    /// <summary>
    /// Turns the player to face _direction on the ground plane and keeps that facing: Player
    /// turns towards its last rotation direction, which SetControllable sets to the facing.
    /// </summary>
    protected static void FaceDirection(Player _player, Vector3 _direction)
    {
        _direction.y = 0f;
        if (_direction.sqrMagnitude < 0.0001f)
        {
            return;
        }

        _player.LookAtAxis(_direction);
        _player.SetControllable(true);
    }

    /// <summary>
    /// _direction on the ground plane, normalized; the player's facing when it is zero.
    /// </summary>
    protected static Vector3 GroundDirection(Player _player, Vector3 _direction)
    {
        _direction.y = 0f;
        if (_direction.sqrMagnitude < 0.0001f)
        {
            _direction = _player.transform.forward;
            _direction.y = 0f;
        }

        return _direction.normalized;
    }
}
