/*
 * Sends one PlayerDeath analytics event when the player dies. It records run minutes, run powerup
 * count, dungeon floor and seed, plus the coins and keys held in the sibling Inventory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class Player_Analytics : AppBase, IDamageable
{
    private Inventory inventory;

    public void Awake()
    {
        inventory = GetComponent<Inventory>();
        // Analytics collection is switched on every time this component wakes.
        Analytics.enabled = true;
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
    }

    public void OnDeath()
    {
        Module_Dungeon dungeonModule = GetModule<Module_Dungeon>();
        Module_PlayerProgression progressionModule = GetModule<Module_PlayerProgression>();

        Analytics.CustomEvent("PlayerDeath", new Dictionary<string, object>
        {
            { "time", progressionModule.GetRunMinutes()},
            { "coins", inventory.Coins},
            { "keys", inventory.Keys },
            { "powerups", progressionModule.RunPowerupCount() },
            { "level", dungeonModule.Floor },
            { "seed", dungeonModule.Seed }
        });
    }
}
