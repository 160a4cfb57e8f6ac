/*
 * Asset describing one upgrade line: display data, currency type and an ordered list of levels,
 * each with a cost, an optional effect and a numeric change. Effect and summed-value queries count
 * levels from 1, but cost lookups use 0-based array positions. UpgradeInfo is a serializable pair
 * of index and level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "CharacterUpgrade", menuName = "Game/CharacterUpgrade")]
public class Upgrade_Data : DataContainer<Upgrade_Data>
{
    [InlineEditor(InlineEditorModes.LargePreview, DrawHeader = false, DrawGUI = false)]
    public Sprite sprite;
    public string upgradeTitle;
    public string upgradeDescription;
    public UpgradeType upgradeType;
    public string upgradePrefix;
    public CostType costType;

    public bool applyOnFirstFloorOnly = false;

    public bool upgradesStack;

    public UpgradeLevel[] upgrades;

    [Serializable]
    public class UpgradeLevel
    {
        public int upgradeCost;
        public EntityEffect upgradeEffect;
        public float valueChange;
    }

    public enum UpgradeType
    {
        Value,
        Unlock
    }

    public enum CostType
    {
        Exp,
        Gold
    }

    public int GetUpgradeCost(int _level)
    {
         // Indexes the array directly, so 0 is the first entry and GetMaxLevel's value is out of
         // range.
         return upgrades[_level].upgradeCost;
    }

    public int GetMaxLevel()
    {
        // The number of levels; the highest valid array position is one less.
        return upgrades.Length;
    }

    public List<EntityEffect> GetEffects(int _level)
    {
        List<EntityEffect> effectList = new List<EntityEffect>();

        // Stacking returns the effects of the first _level entries and skips missing entries and
        // positions past the array. For example, level 3 with two entries yields at most two
        // effects.
        if (upgradesStack)
        {
            for (int i = 0; i < _level; i++)
            {
                if (upgrades.Length <= i)
                    continue;

                if (upgrades[i] == null)
                    continue;

                if (upgrades[i].upgradeEffect == null)
                    continue;

                effectList.Add(upgrades[i].upgradeEffect);
            }
        }
        else
        {
            // Returns only entry _level-1's effect, which may be null, so _level must be between 1
            // and the level count.
            effectList.Add(upgrades[_level - 1].upgradeEffect);
        }

        return effectList;
    }

    public float GetStackedValue(int _level)
    {
        float value = 0;

        // Returns 0 for an empty list or a level above the count. Otherwise it sums the first
        // _level changes; for example, changes 0.1, 0.2 and 0.3 at level 2 give 0.3.
        if (upgrades.Length == 0 || _level > upgrades.Length)
            return 0;

        for (int i = 0; i < _level; i++)
        {
            value += upgrades[i].valueChange;
        }

        return value;
    }
}

[System.Serializable]
public class UpgradeInfo
{
    public int index;
    public int level;
}
