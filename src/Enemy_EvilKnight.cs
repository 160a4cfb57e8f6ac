/*
 * Melee enemy. Start creates three hidden ground-hit damage volumes. Every 0.25 s the AI loop
 * chases the player while they are farther than attackDistance. Within range it attacks if already
 * facing them within about 26 degrees (dot 0.9). Otherwise it turns in place until it faces within
 * about 11 degrees (dot 0.98) or the player leaves range. Death stops all loops, plays the death
 * animation and raises OnDestroyed.
 */
using System.Collections;
using UnityEngine;

public class Enemy_EvilKnight : EnemyBase, IDamageable
{
	Animator animator;
	[SerializeField]
	float attackDistance = 0f;
	Vector3 playerLocation;
	WaitForSeconds updateWaitTime = new WaitForSeconds(0.25f);
	bool isAlive = true;
	[SerializeField]
	float attackTime = 0f;
	[SerializeField]
	float attackDamage = 0f;
    DamageVolume[] damageVolumes;
	Player player;

	void Start()
	{
		animator = gameObject.GetComponentInChildren<Animator>();

        damageVolumes = new DamageVolume[3];
		player = GetModule<Module_PlayerContext>().GetPlayer();

        // Volumes are made once here and reused by every attack. Attack only moves, configures and
        // toggles them.
        for (int i = 0; i < damageVolumes.Length; i++)
        {
            DamageVolume getVolume = Instantiate(Assets.prefabDamageVolume_GroundHit);
            getVolume.gameObject.SetActive(false);
            damageVolumes[i] = getVolume;
        }
		StartCoroutine(AIUpdate());
	}


	IEnumerator AIUpdate()
	{
		while (isAlive && Player.isAlive)
		{
			yield return updateWaitTime;

			playerLocation = player.transform.position;
			// Rotation is handed back to the agent each tick, because the turning branch below
			// disables it.
			navAgent.updateRotation = true;

			if (Vector3.Distance(transform.position, playerLocation) > attackDistance)
			{
				navAgent.isStopped = false;
				animator.SetFloat("Speed", navAgent.velocity.magnitude);
				navAgent.SetDestination(player.transform.position);
			}
			else
			{
				animator.SetFloat("Speed", navAgent.velocity.magnitude);

				bool isFacingPlayer = Vector3.Dot(transform.forward, (playerLocation - transform.position).normalized) >= 0.9f;

   				if (isFacingPlayer)
                {
					// Yielding the nested coroutine makes the loop wait until the whole attack
					// finishes before the next tick.
					yield return StartCoroutine(Attack());
                }
                else
                {
					// The agent stops steering rotation so it does not fight the manual per-frame
					// turn below.
					navAgent.updateRotation = false;

					while (Vector3.Dot(transform.forward, (playerLocation - transform.position).normalized) < 0.98f)
					{
						// Leaving the turn as soon as the player is out of range lets the next
						// tick switch back to chasing.
						if (Vector3.Distance(transform.position, playerLocation) > attackDistance)
                        {
							break;
                        }

						playerLocation = player.transform.position;
						transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(playerLocation - transform.position), 5f * Time.fixedDeltaTime);
						yield return null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Timing is in fractions of attackTime. For attackTime 2: wait 0.4 s, then place the volumes
	/// at 1, 2 and 3 units ahead at 0.6, 0.8 and 1.0 s, and hide all of them at 2.0 s.
	/// </summary>
	IEnumerator Attack()
	{
		animator.CrossFade("Attack2", 0.15f);
		animator.SetFloat("Speed", 0f);
		// Stopping the agent keeps the knight in place while the strike plays.
		navAgent.isStopped = true;

		yield return new WaitForSeconds(attackTime * 0.2f);

		for (int i = 0; i < damageVolumes.Length; i++)
		{
			yield return new WaitForSeconds(attackTime * 0.1f);
			// Volume i goes i+1 units ahead, so the hits advance outward in a line.
			damageVolumes[i].transform.position = this.transform.position + this.transform.forward * (i + 1);
            damageVolumes[i].Configure(attackDamage, 0f, 0.5f, 0.4f, "Player", this.gameObject);
			damageVolumes[i].gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(attackTime * 0.5f);

		for (int i = 0; i < damageVolumes.Length; i++)
		{
			damageVolumes[i].gameObject.SetActive(false);
		}

	}	

	IEnumerator DeathState()
	{
		animator.CrossFade("Death", 0.1f);

		yield return new WaitForSeconds(15f);
	}

	public override void OnAIDamaged(DamageInfo _damageInfo)
	{
		
	}

	public override void OnAIDeath()
	{
		StopAllCoroutines();
		// The flag ends the AI loop's condition even if a coroutine were restarted later.
		isAlive = false;
		StartCoroutine(DeathState());
		OnDestroyed();
	}
}
