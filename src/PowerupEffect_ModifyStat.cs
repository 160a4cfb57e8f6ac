/*
 * Powerup asset that changes the selected player stat by amount on the target's PlayerStats.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Modify Stat", menuName = "Masked/Powerup Effects/Modify Stat")]
public class PowerupEffect_ModifyStat : EntityEffect
{
	[SerializeField]
	private EPlayerStat ePlayerStat;
	[SerializeField]
	private float amount = 0;

	private PlayerStats stats = null;

	public override void ApplyEffect(GameObject _targetObject)
	{
		// The lookup is cached in the asset after the first call, so later calls reuse that
		// PlayerStats whatever object is passed.
		if (stats == null)
        {
			stats = _targetObject.GetComponent<PlayerStats>();
        }

		stats.ModifyStatValue(ePlayerStat, amount);
	}
}
