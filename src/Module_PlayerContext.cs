/*
 * A module that tracks the current player and lets callers ask for it before it exists.
 * GetPlayerCallback runs a callback at once if a player is known; otherwise it queues the callback
 * until Notify supplies one. Notify then unsubscribes the queued callbacks so each one fires only
 * once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Module PlayerContext", menuName = "Masked/Modules/PlayerContext")]
public class Module_PlayerContext : AppModule
{
    Action<Player> OnPlayerSpawned;
    Player player;

    private List<Action<Player>> actions;

    public Player GetPlayer()
    {
        return player;
    }

    protected override void OnModuleInitialized()
    {
        actions = new List<Action<Player>>();
    }

    public void SetPlayerControllable(bool _controllable)
    {
        // Needs Notify to have set a player first.
        player.SetControllable(_controllable);
    }

    public void GetPlayerCallback(Action<Player> _action)
    {
        if (player != null)
        {
            _action(player);
            return;
        }

        // Callbacks are kept both in the list and in the delegate, so Notify can remove exactly
        // these subscriptions after invoking them.
        actions.Add(_action);
        OnPlayerSpawned += _action;
    }

    public void Notify(Player _player)
    {
        if (_player == null)
        {
            Debug.Log("Attempted to notify player context with null reference");
            return;
        }

        // A later Notify replaces the player. Callbacks registered after a player is known run
        // immediately instead of being queued.
        player = _player;

        if (OnPlayerSpawned != null)
            OnPlayerSpawned(_player);

        if (actions != null)
        {
            for (int i = 0; i < actions.Count; i++)
            {
                OnPlayerSpawned -= actions[i];
            }

            actions.Clear();
        }
    }
}
