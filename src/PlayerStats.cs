using UnityEngine;

/// <summary>
/// The player's health plus one value per EPlayerStat, starting from Config's player values and
/// changed by powerups and upgrades.
/// </summary>
public class PlayerStats : Stats
{
    private float[] statValues;

    public float WalkSpeed => GetStatValue(EPlayerStat.WalkSpeed);
    public float RotationSpeed => GetStatValue(EPlayerStat.RotationSpeed);
    public float SwordSize => GetStatValue(EPlayerStat.SwordSize);
    public float DamageRecoveryTime => GetStatValue(EPlayerStat.DamageRecoveryTime);
    public float AttackSpeed => GetStatValue(EPlayerStat.AttackSpeed);
    public float RollSpeed => GetStatValue(EPlayerStat.RollSpeed);

    protected override void OnInitialized()
    {
        LoadStatValues();
    }

    /// <summary>
    /// Fills the values from Config once; AttackDamage is a flat bonus on the damage roll and
    /// starts at 0.
    /// </summary>
    private void LoadStatValues()
    {
        if (statValues != null)
        {
            return;
        }

        statValues = new float[System.Enum.GetValues(typeof(EPlayerStat)).Length];

        Resources_Config config = Config;
        if (config == null)
        {
            Debug.Log("PlayerStats found no Config, every stat starts at 0");
            return;
        }

        statValues[(int)EPlayerStat.AttackDamage] = 0f;
        statValues[(int)EPlayerStat.AttackSpeed] = config.playerAttackSpeed;
        statValues[(int)EPlayerStat.WalkSpeed] = config.playerWalkSpeed;
        statValues[(int)EPlayerStat.WalkAccSpeed] = config.playerAcceleration;
        statValues[(int)EPlayerStat.SwordSize] = config.playerSwordSize;
        statValues[(int)EPlayerStat.RollSpeed] = config.playerRollSpeed;
        statValues[(int)EPlayerStat.DamageRecoveryTime] = config.playerInvulnerableTime;
        statValues[(int)EPlayerStat.RotationSpeed] = config.playerRotationSpeed;
        statValues[(int)EPlayerStat.CritChance] = config.playerCritChance;
        statValues[(int)EPlayerStat.CritDamage] = config.playerCritDamage;
        statValues[(int)EPlayerStat.AttackMultiplier] = config.playerAttackDamageMultiplier;
    }

    public float GetStatValue(EPlayerStat _stat)
    {
        LoadStatValues();
        return statValues[(int)_stat];
    }

    /// <summary>
    /// Adds _amount (negative to lower it) to the stat.
    /// </summary>
    public void ModifyStatValue(EPlayerStat _stat, float _amount)
    {
        LoadStatValues();
        statValues[(int)_stat] += _amount;
    }

    /// <summary>
    /// A roll in Config.playerDamage (both ends included) plus AttackDamage, times
    /// AttackMultiplier; with CritChance (0..1) it is also multiplied by CritDamage.
    /// </summary>
    public float GetDamage()
    {
        IntVector2 range = Config.playerDamage;
        float damage = Random.Range(range.x, range.y + 1) + GetStatValue(EPlayerStat.AttackDamage);
        damage *= GetStatValue(EPlayerStat.AttackMultiplier);

        if (Random.value < GetStatValue(EPlayerStat.CritChance))
        {
            damage *= GetStatValue(EPlayerStat.CritDamage);
        }

        return damage;
    }

    /// <summary>
    /// True when the amount is above the highest damage a roll can give without a critical.
    /// </summary>
    public bool IsDamageCritical(float _amount)
    {
        float highestNormal = (Config.playerDamage.y + GetStatValue(EPlayerStat.AttackDamage)) * GetStatValue(EPlayerStat.AttackMultiplier);
        return _amount > highestNormal + 0.0001f;
    }
}
