/*
 * Declares the callback contracts through which objects are told about damage, healing, input,
 * inventory, settings, room and level events. Implementers are registered with whichever object
 * raises the event. For example, Room calls OnRoomLoaded on its child reactors during Init, then
 * OnRoomEvent on every listener for each event it distributes.
 */
using UnityEngine;

public interface IDamageCallback
{
    void OnDamageDone(Stats _target, DamageInfo _info, bool _applyEffect);
}

public interface IDamageable
{
    void OnDamaged(DamageInfo _damageInfo);
    void OnDeath();
}

public interface IHealable
{
    void OnHealed(float _minhp, float _maxhp);
}

public interface IInteractable
{
    void OnInteract();

    void OnInteractRange(bool _interacting);
}

public interface IInvulnerable
{
    void BecameInvulnerable(bool _isInvulnerable);
}

public interface IListenToDestructionScreen
{
    void OnAccept();
    void OnDecline();
}

public interface IListenToSettings
{
    void OnTextureResolutionChanged(int _option);

    void OnAntiAliasingChanged(int _option);

    void OnScreenResolutionChanged(int _resolution);

    void OnShowFPS(bool _set);
}

public interface IPlayerActivation
{
    void OnSetActive(bool _set);
}

public interface IPlayerAttack
{
    void OnPlayerAttack(Vector3 _from, Vector3 _towards);
}

public interface IPlayerAxis
{
    void OnPlayerAxis(Vector3 _axis);
}

public interface IPlayerDefend
{
    void OnPlayerRoll(Vector3 _from, Vector3 _towards);
}

internal interface IPlayerInteraction
{
    void OnInteract();

    void OnInteractRange(bool _interacting);
}

public interface IPlayerInventory
{
    void OnKeyCountChange(int _keyCount, int _amount);

    void OnCoinCountChange(int _coinCount, int _amount);

    void OnExpCountChange(int _expCount, int _amount);

    void OnRetrievePowerup(Powerup_Data _data, bool _fromSave);
}

public interface IPlayerPause
{
    void OnPlayerPaused(bool _set);
}


public interface IPlayerWeaponSwap
{
    void OnEquipWeapon(Weapon_Data _weaponData);
}

public interface IReactToItem
{
    void OnLooted();
}


public interface IReactToRoom
{
    void OnRoomLoaded(Room _room, System.Random _rnd);
    /// <summary>
    /// The grid position and type passed are those of the room raising the event: its gridX, gridY
    /// and roomType.
    /// </summary>
    void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type);
}

public interface IRecieveLevelData
{
    void OnDataGenerated(RoomData[,] _roomData, System.Random _rnd, string _seed, IntVector2 _startLocation);
}
