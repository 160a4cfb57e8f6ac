/*
 * Gives the player experience when the owner dies. Awake scales the amount by dungeon floor plus
 * one, so an amount of 5 on floor 2 gives 15.
 */
using UnityEngine;

public class DamageEffect_GivePlayerExp : AppBase, IDamageable
{
	[SerializeField]
	int amount = 0;

	private void Awake()
	{
		amount *= GetModule<Module_Dungeon>().Floor + 1;
	}

	public void OnDamaged(DamageInfo _damageInfo)
	{
		
	}

	public void OnDeath()
	{
		GetModule<Module_PlayerContext>().GetPlayer().Inventory.AddExp(amount);
	}
}
