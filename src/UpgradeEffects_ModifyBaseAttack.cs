/*
 * Upgrade asset that replaces the target Player's SwordAttackAction with the action configured on
 * the asset. The target must have a Player component.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Modify Base Attack", menuName = "Masked/Powerup Effects/Modify Base Attack")]
public class UpgradeEffects_ModifyBaseAttack : EntityEffect
{
	[SerializeField]
	private PlayerActionBase attackAction = null;

	public override void ApplyEffect(GameObject _targetObject)
	{
		var getPlayer = _targetObject.GetComponent<Player>();
		getPlayer.SwordAttackAction = attackAction;
	}
}
