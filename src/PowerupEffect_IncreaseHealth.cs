/*
 * Powerup asset that finds Stats on the target and calls IncreaseHealth and then Heal with the
 * same amount. Targets without Stats are left unchanged.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Increase Health", menuName = "Masked/Powerup Effects/Increase Health")]
public class PowerupEffect_IncreaseHealth : EntityEffect
{
	[SerializeField]
	private int amount = 0;

	public override void ApplyEffect(GameObject _targetObject)
	{
		var getStats = _targetObject.GetComponent<Stats>();

		if (getStats != null)
        {
			getStats.IncreaseHealth(amount);
			getStats.Heal(amount);
		}

	}
}
