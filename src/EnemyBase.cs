/*
 * Shared base for enemies. Damage and death arrive through IDamageable and are passed on to the
 * subclass's abstract AI hooks. On death it first turns off navigation, makes the capsule a
 * trigger and clears the tag.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Stats))]
public abstract class EnemyBase : AppBase, IDamageable
{
	public string EnemyName;
	protected NavMeshAgent navAgent;
	protected CapsuleCollider collider;

	/// <summary>
	/// Starts with an empty delegate, so subclasses can invoke it without a null check even when
	/// nothing subscribes.
	/// </summary>
	public Action OnDestroyed = delegate { };

	private void Awake()
	{
		navAgent = GetComponent<NavMeshAgent>();
		collider = GetComponent<CapsuleCollider>();
	}

	public void OnDamaged(DamageInfo _damageInfo)
	{
		OnAIDamaged(_damageInfo);
	}

	public void OnDeath()
	{
		// Either component may be absent, because Awake only looks them up and does not require
		// them.
		if (navAgent != null)
		{
			navAgent.enabled = false;
		}

		if (collider != null)
		{
			collider.isTrigger = true;
		}

		tag = "Untagged";
		OnAIDeath();
	}

	public abstract void OnAIDamaged(DamageInfo _damageInfo);
	public abstract void OnAIDeath();
}
