/*
 * Charging enemy. Each AI tick may first wander around the player, then waits out any hit pause.
 * After that it either steers until it faces its destination or charges. A charge is a one-second
 * wind-up while turning toward the player, then a 0.75 s dash well past them with the damage
 * volume on. A non-lethal hit stops it, turns off the volume and sets a pause that cancels a
 * pending charge. Death turns the child bodies into a ragdoll pushed away from the last hit, then
 * freezes it after two seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Enemy_Skully : EnemyBase, IDamageable
{
	Vector3 playerLocation;
	WaitForSeconds updateWaitTime;
	[SerializeField]
	float updateTime = 0.25f;
	[SerializeField]
	float wanderSpeed = 1f;
	[SerializeField]
	float wanderDistance = 2f;
	[SerializeField]
	float rotationSpeed = 0.3f;
	[SerializeField]
	float rotationAcceleration = 90.2f;
	[SerializeField]
	float rotationAngularSpeed = 120f;
	[SerializeField]
	float attackSpeed = 5f;
	[SerializeField]
	float attackAcceleration = 20f;
	[SerializeField]
	float wanderWaitTime = 0.5f;
	WaitForSeconds wanderTime;
	Animator animator;
	Rigidbody[] rigidBodys;
	Collider[] colliders;
	[SerializeField]
	GameObject damageVolume = null;
	Vector3 lastHitLocation;
	float attackPause;
	Player player;
	bool isAlive = true;

	public void Start()
	{
		// Waits are built once from the serialized times, so changes made after Start do not
		// apply.
		updateWaitTime = new WaitForSeconds(updateTime);
		wanderTime = new WaitForSeconds(wanderWaitTime);

		animator = gameObject.GetComponentInChildren<Animator>();
		rigidBodys = GetComponentsInChildren<Rigidbody>();
		colliders = GetComponentsInChildren<Collider>();

		player = GetModule<Module_PlayerContext>().GetPlayer();
		StartCoroutine(AIUpdate());
	}

	IEnumerator AIUpdate()
	{
		while (isAlive && Player.isAlive)
		{
			yield return updateWaitTime;

			playerLocation = player.transform.position;
			navAgent.updateRotation = true;

			// Integer Range(0, 2) returns 0 or 1, so wandering happens on half of the ticks.
			bool inWanderState = Random.Range(0, 2) == 0;

			int ticks = 0;

			while (inWanderState)
			{
				playerLocation = player.transform.position;

				// Being within one unit of the player ends wandering at once.
				if (Vector3.Distance(playerLocation, transform.position) < 1)
				{
					break;
				}

				navAgent.speed = 0.8f * wanderSpeed;
				navAgent.acceleration = 0.5f * wanderSpeed;
				navAgent.angularSpeed = 120f * wanderSpeed;
				// Each wander step aims at a random point within wanderDistance of the player,
				// with speed, acceleration and turn rate all scaled by wanderSpeed.
				navAgent.SetDestination(playerLocation + Random.insideUnitSphere * wanderDistance);

				yield return wanderTime;
				ticks++;

				// The check runs after the increment, so wandering ends after the sixth step. With
				// the default 0.5 s wait, that is about 3 s.
				if (ticks > 5)
				{
					inWanderState = false;
				}

				// A dot below 0.65 means it faces more than about 49 degrees away from the player,
				// which also ends wandering.
				if (Vector3.Dot(transform.forward, (playerLocation - transform.position).normalized) < 0.65f)
				{
					inWanderState = false;
				}
			}

			// Each pass removes 1 and waits one tick. The 5 set by a hit gives five waits, 1.25 s
			// with the default updateTime.
			while (attackPause > 0f)
			{
				attackPause -= 1f;
				yield return updateWaitTime;
			}

			navAgent.speed = rotationSpeed;
			navAgent.acceleration = rotationAcceleration;
			navAgent.angularSpeed = rotationAngularSpeed;

			// Facing is compared against the agent's current destination, not the player. The
			// charge starts only once it points within about 18 degrees of that destination.
			if (Vector3.Dot(transform.forward, (navAgent.destination - transform.position).normalized) < 0.95f)
			{
				navAgent.isStopped = false;
				// The target lies three times the offset beyond the player. For an enemy at 0 and
				// a player at 2, it aims at 8, so it turns and drives through the player.
				navAgent.SetDestination(player.transform.position + (player.transform.position - transform.position) * 3f);
			}
			else
			{
				animator.PlayInFixedTime("Skull_PrepareAttack");

				float t = 0;

				while (t < 1f)
				{
					t += Time.deltaTime;
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(player.transform.position - transform.position), 5f * Time.fixedDeltaTime);
					yield return null;
					// A hit during the wind-up sets attackPause, which breaks out and returns to
					// idle.
					if (attackPause > 0f)
					{
						animator.CrossFade("Skull_Idle", 0.25f);
						break;
					}
				}

				// A pause below 0.1 means no hit arrived during the wind-up, so the dash goes
				// ahead.
				if (attackPause < 0.1f)
				{
					damageVolume.gameObject.SetActive(true);
					animator.PlayInFixedTime("Skull_Attack");
					navAgent.SetDestination(player.transform.position + (player.transform.position - transform.position) * 3f);
					navAgent.speed = attackSpeed;
					navAgent.acceleration = attackAcceleration;

					yield return new WaitForSeconds(0.75f);

					damageVolume.gameObject.SetActive(false);
					animator.CrossFade("Skull_Idle", 0.25f);
				}
				else
				{
					animator.CrossFade("Skull_Idle", 0.25f);
				}
			}
		}
	}

	public override void OnAIDamaged(DamageInfo _damageInfo)
	{
		// The hit point is kept for the death impulse even when the hit is lethal.
		lastHitLocation = _damageInfo.Hitlocation;

		// Only non-lethal hits interrupt the enemy: it stops in place and its damage volume is
		// turned off.
		if (_damageInfo.MinHP > 0f)
		{
			navAgent.SetDestination(transform.position);
			damageVolume.gameObject.SetActive(false);
			attackPause = 5f;
		}

	}

	public override void OnAIDeath()
	{
		StopAllCoroutines();
		damageVolume.gameObject.SetActive(false);

		// Every child collider is turned on so the ragdoll parts can collide.
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = true;
		}

		for (int i = 0; i < rigidBodys.Length; i++)
		{
			// The root body is skipped. Each child body gets gravity and an impulse of 6 pointing
			// away from the last hit. If the hit point equals the position, the direction
			// normalizes to zero and no push is applied.
			if (rigidBodys[i].gameObject != gameObject)
			{
				rigidBodys[i].isKinematic = false;
				rigidBodys[i].useGravity = true;
				rigidBodys[i].AddForce((transform.position - lastHitLocation).normalized * 6f, ForceMode.Impulse);
			}
		}

		// The animator is turned off so it no longer overrides the physics-driven bones.
		animator.enabled = false;
		OnDestroyed();
		StartCoroutine(DeathState());
	}

	IEnumerator DeathState()
	{
		yield return new WaitForSeconds(2f);

		for (int i = 0; i < rigidBodys.Length; i++)
		{
			// Every body, including the root, becomes kinematic, which freezes the ragdoll in its
			// settled pose.
			rigidBodys[i].isKinematic = true;
		}
	}
}
