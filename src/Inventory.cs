/*
 * Keeps the player's key, coin and experience counts for the current run and reports every change
 * to listeners implementing IPlayerInventory. Awake gathers those listeners, seeds the counts from
 * the progression module's run values, replays saved powerups and applies skill upgrade effects.
 * The add and remove methods change a count and then call the matching notify method. Powerups
 * picked up later go through AddPowerup.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class Inventory : AppBase 
{
    /// <summary>
    /// Serialized so the counts appear in the inspector; Awake overwrites them with the progression
    /// module's run values.
    /// </summary>
    [SerializeField]
    private int keys;
    [SerializeField]
    private int coins;
    [SerializeField]
    private int exp;

    public int Keys 
    {
        get {return keys;}
    }

    public int Coins 
    {
        get {return coins;}
    }

    public int Exp
    {
        get {return exp;}
    }

    /// <summary>
    /// Filled in Awake with child components first and the progression module last, which sets the
    /// order in which listeners are notified.
    /// </summary>
    List<IPlayerInventory> inventoryInterfaces;

    public bool HasPowerup(int _index)
    {
        // Delegates to the progression module, so the answer reflects saved powerups rather than
        // anything kept here.
        return GetModule <Module_PlayerProgression>().HasPowerup(_index);
    }

    private void Awake()
    {
        inventoryInterfaces = new List <IPlayerInventory>(gameObject.GetComponentsInChildren <IPlayerInventory>());

        Module_PlayerProgression playerProgression = GetModule <Module_PlayerProgression>();
        Module_DataPowerups dataPowerup = GetModule <Module_DataPowerups>();
        Module_DataUpgrades dataUpgradeModule = GetModule <Module_DataUpgrades>();

        inventoryInterfaces.Add (playerProgression);

        coins = playerProgression.RunGold;
        keys = playerProgression.RunKeys;
        exp = playerProgression.RunExp;

        // An amount of 0 lets listeners show the starting totals without treating them as a
        // pickup.
        NotifyKeyCountChange(0);
        NofifyCoinCountChange(0);
        NotifyExpCountChange(0);

        var powerupList = playerProgression.GetPowerupIDs();
        for(int i = 0; i < powerupList.Count; i++)
        {
            // Passive powerup effects
            Powerup_Data powerup = dataPowerup.GetDataByDictionaryIndex (powerupList[i]);

            // NOTIFY LISTENERS
            for (int j = 0; j < inventoryInterfaces.Count; j++)
            {
                // true marks a powerup restored from the save, so listeners can skip pickup
                // feedback.
                inventoryInterfaces[j].OnRetrievePowerup(powerup, true);
            }

            // EFFECTS THAT NEED TO BE APPLIED INSTANTLY, WILL BE APPLIED NOW
            if (powerup.powerupEffects != null && !powerup.applyEffectOnce)
            {
                // Only powerups without applyEffectOnce get their effects applied again here;
                // AddPowerup applies every effect whatever that flag is.
                for (int j = 0; j < powerup.powerupEffects.Length; j++)
                {
                    powerup.powerupEffects[j].ApplyEffect (gameObject);
                }
            }
        }

        // APPLY PLAYER SKILL UPGRADES
        Module_Dungeon moduleDungeon = GetModule <Module_Dungeon>();
        List <UpgradeInfo> upgradeInfoList = playerProgression.GetUpgradeInfo();

        for(int i = 0; i < upgradeInfoList.Count; i++)
        {
            Upgrade_Data upgradeData = dataUpgradeModule.GetDataByDictionaryIndex (upgradeInfoList[i].index);
            if(upgradeData == null)
            {
                // An upgrade entry whose index has no upgrade data is dropped from progression.
                playerProgression.RemoveUpgradeData (i);
                Debug.LogFormat ("Removed upgrade info with index: {0}. Because it could not be found.", i);
                // The next entry has moved into this slot.
                i--;
                continue;
            }

            // Upgrades flagged applyOnFirstFloorOnly apply only when Floor is 0; on floor 3, for
            // example, they are skipped.
            if(moduleDungeon.Floor != 0 && upgradeData.applyOnFirstFloorOnly)
            {
                continue;
            }

            // The effect list depends on the saved upgrade level.
            List<EntityEffect> entityEffect = upgradeData.GetEffects (upgradeInfoList[i].level);
            for(int j = 0; j < entityEffect.Count; j++)
            {
                entityEffect[j].ApplyEffect (gameObject);
            }
        }
	}

    public void AddKey(int _amount = 1)
    {
        keys += _amount;
        NotifyKeyCountChange(_amount);
    }

    public void RemoveKey(int _amount = 1)
    {
        keys -= _amount;
        // Listeners receive the negated amount, so RemoveKey(2) with 5 keys reports a total of 3
        // and a change of -2.
        NotifyKeyCountChange(-_amount);
    }

    public void AddCoin(int _amount = 1)
    {
        coins += _amount;
        NofifyCoinCountChange(_amount);
    }

    public void RemoveCoin(int _amount = 1)
    {
        coins -= _amount;
        NofifyCoinCountChange(-_amount);
    }

    public void AddExp(int _amount)
    {
        exp += _amount;
        NotifyExpCountChange(_amount);
    }

    private void NotifyExpCountChange(int _amount)
    {
        // Each listener gets the new total first and the signed change second.
        for(int i = 0; i < inventoryInterfaces.Count; i++)
        {
            inventoryInterfaces[i].OnExpCountChange(exp, _amount);
        }
    }

    private void NotifyKeyCountChange(int _amount)
    {
        for(int i = 0; i < inventoryInterfaces.Count; i++)
        {
            inventoryInterfaces[i].OnKeyCountChange(keys, _amount);
        }
    }

    private void NofifyCoinCountChange(int _amount)
    {
        for(int i = 0; i < inventoryInterfaces.Count; i++)
        {
            inventoryInterfaces[i].OnCoinCountChange(coins, _amount);
        }
    }

    public void AddPowerup(Powerup_Data _data)
    {
        // NOTIFY LISTENERS
        for(int i = 0; i < inventoryInterfaces.Count; i++)
        {
            // false marks a live pickup, unlike the replay in Awake.
            inventoryInterfaces[i].OnRetrievePowerup(_data, false);
        }

        // EFFECTS THAT NEED TO BE APPLIED INSTANTLY, WILL BE APPLIED NOW
        if(_data.powerupEffects != null)
        {
            for(int i = 0; i < _data.powerupEffects.Length; i++)
            {
                _data.powerupEffects[i].ApplyEffect (gameObject);
            }
        }
    }
}
