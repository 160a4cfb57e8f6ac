/// <summary>
/// Names the player stats, the player action states, and the room events that Room broadcasts to
/// its listeners.
/// </summary>
public enum EPlayerStat
{
	AttackDamage,
	AttackSpeed,
	WalkSpeed,
	WalkAccSpeed,
	SwordSize,
	RollSpeed,
	DamageRecoveryTime,
	RotationSpeed,
	CritChance,
	CritDamage,
	AttackMultiplier
}

public enum EPlayerState
{
    Available,
    Attacking,
    Defending
}

public enum ERoomEvent
{
    Entered,
    Exited,
    CombatStart,
    CombatEnd,
    GenerationDone,
    Reward
}
