/*
 * Powerup asset with an empty ApplyEffect, so applying it changes nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Santa Hat", menuName = "Masked/Powerup Effects/SantaHat")]
public class PowerupEffect_SantaHat : EntityEffect
{
	public override void ApplyEffect(GameObject _targetObject)
	{
	}
}
