/*
 * Ranged enemy run by one coroutine loop while the player lives. Every 0.05 s it checks line of
 * sight. When the player is hidden, it walks toward them and rechecks once a second for up to five
 * seconds. When the player is visible, it charges while turning toward them, fires a pooled
 * projectile straight ahead and rests one second. Non-lethal damage restarts the loop from idle,
 * which cancels any charge in progress. Death stops the loop and raises OnDestroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Enemy_DemonSkull : EnemyBase, IDamageable
{
	WaitForSeconds updateWaitTime = new WaitForSeconds(0.05f);
	[SerializeField]
	ScriptablePoolContainer fireProjectilePool = null;
	Vector3 playerLocation;
	Animator animator;
	[SerializeField]
	GameObject damageVolume = null;
	float attackPause;
	Player player;
	int idleStateHash;
	int prepareStateHash;
	int attackedStateHash;
	[SerializeField]
	AudioClip fireSound = null;
	Module_Sound moduleSound;
	bool hasBeenHit = false;
	[SerializeField]
	float attackChargeTime = 1.5f;

	public void Start()
	{
		animator = gameObject.GetComponentInChildren<Animator>();
		navAgent = gameObject.GetComponent<NavMeshAgent>();
		player = GetModule<Module_PlayerContext>().GetPlayer();
		StartCoroutine(AIUpdate());
		idleStateHash = Animator.StringToHash("Idle");
		prepareStateHash = Animator.StringToHash("PrepareAttack");
		attackedStateHash = Animator.StringToHash("FinishedAttack");
		moduleSound = GetModule<Module_Sound>();
	}

	bool IsPlayerVisible()
	{
		// The ray starts 0.25 above the pivot and reaches 5 units. It counts as visible only if
		// the first thing hit is tagged Player, so any wall in between blocks it.
		if (Physics.Raycast(transform.position + Vector3.up * 0.25f, (player.transform.position - transform.position), out RaycastHit hit, 5f))
		{
			if (hit.transform.CompareTag("Player"))
			{
				return true;
			}
		}

		return false;
	}

	IEnumerator AIUpdate()
	{
		while (Player.isAlive)
		{
			yield return updateWaitTime;

			bool playerVisible = IsPlayerVisible();

			if (!playerVisible)
			{
				navAgent.SetDestination(player.transform.position);

				// Chases for at most five one-second checks. If the player is still unseen, the
				// outer loop runs again and sets a fresh destination.
				for (int i = 5; i > 0; i--)
				{
					yield return new WaitForSeconds(1f);

					if (IsPlayerVisible())
					{
						playerVisible = true;
						// Setting the destination to its own position stops it where it stands so
						// it can shoot.
						navAgent.SetDestination(transform.position);
						break;
					}
				}
			}

			if (playerVisible)
			{
				animator.CrossFadeInFixedTime(prepareStateHash, 0.2f);

				yield return new WaitForSeconds(0.2f);

				float t = 0f;
				// The charge lasts attackChargeTime seconds of frame time. Each frame eases the
				// facing toward the player, so the shot follows where the player was at release.
				while (t < attackChargeTime)
				{
					t += Time.deltaTime;
					yield return null;
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(player.transform.position - transform.position), 5f * Time.fixedDeltaTime);

				}

				moduleSound.PlayEnemySound(fireSound, Random.Range(0.95f, 1.05f));

				Projectile getProjectile = fireProjectilePool.Retrieve(transform.position + Vector3.up * 0.5f).GetComponent<Projectile>();
				getProjectile.Configure(0.5f, 0f, 0f, 0.5f, "Player", gameObject);
				// The projectile travels along the final facing at speed 4 and does not home.
				getProjectile.SetVelocity(transform.forward * 4f);

				animator.PlayInFixedTime(attackedStateHash);

				yield return new WaitForSeconds(1f);
			}
		}
	}

	public override void OnAIDamaged(DamageInfo _damageInfo)
	{
		// Only hits where MinHP is above zero restart the AI. Other hits are left to OnDeath.
		if (_damageInfo.MinHP > 0f)
		{
			// Stopping every coroutine drops a charge mid-way, so a hit cancels the pending shot
			// before the loop starts fresh.
			StopAllCoroutines();
			animator.CrossFadeInFixedTime(idleStateHash, 0.2f);
			StartCoroutine(AIUpdate());
		}

	}

	public override void OnAIDeath()
	{

		animator.PlayInFixedTime("Death");
		StopAllCoroutines();
		OnDestroyed();
	}
}
