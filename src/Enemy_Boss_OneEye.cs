/*
 * Runs a boss enemy through one AI coroutine. The boss chases the player, sometimes leaps onto the
 * player's position, and slams when close and facing the player. When damage brings health below
 * half, it stops the AI and stays airborne while four minions spawn. It restarts the AI only after
 * every spawner has reported back through its callback. The isAttacking, isJumping and
 * isSpawningMinions flags are shared between the coroutines and the damage handler: hit animations
 * are skipped during an attack or jump, and the AI loop exits while minions spawn.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using Sirenix.OdinInspector;

public class Enemy_Boss_OneEye : EnemyBase, IDamageable
{
	private Vector3 playerLocation;
	private Animator animator;
	[SerializeField]
	private DamageVolume damageVolumeSlam;
	[SerializeField]
	private DamageVolume damageVolumeAir;
	[SerializeField]
	private float jumpSpeed;
	[SerializeField]
	private float baseSpeed;
	private Collider entityCollider;
	private bool isAlive = true;
	private bool isAttacking;
	private bool isJumping;
	private bool hasSpawnedMinions;
	private bool isSpawningMinions;
	private Stats stats;
	private SpriteRenderer blobShadow;
	private Player player;

	[SerializeField]
	[InlineEditor(InlineEditorModes.LargePreview)]
	[AssetList(Path = "Prefabs/Enemies/")]
	private EnemyBase spawnMinion;

	// MonoBehaviour Methods.
	public void Start()
	{
		animator = gameObject.GetComponentInChildren<Animator>();
		damageVolumeSlam = gameObject.GetComponentInChildren<DamageVolume>(true);
		entityCollider = GetComponent<Collider>();
		// Expects the shadow sprite to be the first child of the animator's object.
		blobShadow = animator.gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
		stats = GetComponent<Stats>();
		player = GetModule<Module_PlayerContext>().GetPlayer();

		// Detaches the air damage volume so it stays where it is placed instead of following the
		// boss.
		damageVolumeAir.transform.SetParent(null);

		StartCoroutine(AIUpdate());
	}

	// AI Actions.
	private IEnumerator AIUpdate()
	{
		// Checked on every pass. The loop ends when the boss dies, when the player dies (a static
		// flag) or when minion spawning begins, and SpawnMinionsCoroutine starts a new loop
		// afterwards.
		while(isAlive == true && Player.isAlive == true && isSpawningMinions == false)
		{
			yield return null;
			playerLocation = player.transform.position;
			navAgent.SetDestination(player.transform.position);
			animator.SetFloat("MovementSpeed", navAgent.velocity.magnitude);

			// Leaps only when more than 3 units of path remain. Random.Range(0, 101) < 5 accepts 5
			// of 101 values (0 to 4), about a 5% chance per frame.
			if(navAgent.remainingDistance > 3f && Random.Range(0, 101) < 5)
			{
				// While airborne the boss is invulnerable, its collider is a trigger and it leaves
				// the Enemy layer. All three are restored on landing.
				isJumping = true;
				stats.SetInvulnerable(0, true);
				entityCollider.isTrigger = true;
				gameObject.layer = LayerMask.NameToLayer("Default");
				animator.PlayInFixedTime("JumpUp");
				yield return new WaitForSeconds(0.5f);

				// Zero stopping distance and no obstacle avoidance let the agent reach the
				// player's position at this moment instead of stopping short.
				navAgent.stoppingDistance = 0;
				navAgent.speed = jumpSpeed;
				navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
				navAgent.SetDestination(player.transform.position);

				// Waits until the agent is within 0.5 units of that destination.
				while(navAgent.remainingDistance > 0.5f)
				{
					yield return null;
				}

				navAgent.isStopped = true;
				yield return new WaitForSeconds(0.25f);

				navAgent.speed = baseSpeed;
				animator.PlayInFixedTime("JumpDown");
				yield return new WaitForSeconds(0.1f);

				stats.SetInvulnerable(0, false);
				damageVolumeAir.gameObject.SetActive(false);
				damageVolumeAir.transform.position = transform.position + Vector3.up * 0.05f;
				damageVolumeAir.Configure(0.5f, 0f, 1f, 1f, "Player", gameObject);

				gameObject.layer = LayerMask.NameToLayer("Enemy");

				// Push player back.
				Collider[] hitColliders = Physics.OverlapSphere(transform.position, 1f);

				// Pushes each collider tagged Player within 1 unit away from the landing point,
				// with a vector of length 2.
				for(int i = 0; i < hitColliders.Length; ++i)
				{
					if(hitColliders[i].CompareTag("Player"))
					{
						hitColliders[i].GetComponent<Player>().Push((hitColliders[i].transform.position - transform.position).normalized * 2f);
					}
				}

				// The agent stays stopped for 0.75 seconds more before walking resumes.
				navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
				yield return new WaitForSeconds(0.75f);
				navAgent.isStopped = false;
				isJumping = false;
				entityCollider.isTrigger = false;
				
				
			}

			// Walk towards player.
			if(Vector3.Distance(transform.position, playerLocation) > 1.75f)
			{
				// More than 1.75 units away means the boss keeps chasing.
				navAgent.isStopped = false;
				navAgent.SetDestination(player.transform.position);
			}
			// Attack player.
			else if(Vector3.Dot(transform.forward, (playerLocation - transform.position).normalized) > 0.95f)
			{
				// Reached only within 1.75 units while facing the player. A dot product above 0.95
				// means within about 18 degrees of straight ahead.
				isAttacking = true;
				navAgent.isStopped = true;
				animator.PlayInFixedTime("Attack");
				// The slam volume is configured 0.85 seconds into the animation. The boss then
				// stays stopped for 1.5 seconds before the volume is switched off.
				yield return new WaitForSeconds(0.85f);

				damageVolumeSlam.Configure(0.5f, 0f, 0.5f, 1f, "Player", gameObject);
				yield return new WaitForSeconds(1.5f);

				isAttacking = false;
				damageVolumeSlam.gameObject.SetActive(false);
			}
			// Idle and look at player.
			else
			{
				// Close but not facing the player: turns gradually toward the player, by 5 times
				// fixedDeltaTime of the remaining angle each pass.
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation((playerLocation - transform.position)), 5f * Time.fixedDeltaTime);
			}
			
		}
	}

	// Damageable Methods.
	public override void  OnAIDamaged(DamageInfo _damageInfo)
	{
		if(isAttacking == false && isJumping == false)
		{
			animator.PlayInFixedTime("OnHit");
		}

		// Fires once, when health is above zero but below half of the maximum. For example, with a
		// maximum of 100, 40 left qualifies and 0 does not.
		if(_damageInfo.MinHP < _damageInfo.MaxHP * 0.5f && _damageInfo.MinHP > 0 && hasSpawnedMinions == false)
		{
			hasSpawnedMinions = true;
			// Stopping all coroutines cuts off any jump or attack in progress, which is why the
			// spawn routine sets the collider, layer, invulnerability and damage volumes itself.
			StopAllCoroutines();
			StartCoroutine(SpawnMinionsCoroutine());
		}
	}

	private IEnumerator SpawnMinionsCoroutine()
	{
		isSpawningMinions = true;
		gameObject.layer = LayerMask.NameToLayer("Default");
		animator.PlayInFixedTime("JumpUp");
		entityCollider.isTrigger = true;
		stats.SetInvulnerable(0, true);

		damageVolumeAir.gameObject.SetActive(false);
		damageVolumeSlam.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.6f);
		blobShadow.enabled = false;

		// Counts pending spawners: each of the four adds one and each callback removes one, so the
		// wait below ends once all four have called back.
		int spawnedEnemies = 0;
		for(int i = 0; i < 4; i++)
		{
			spawnedEnemies++;
			EnemySpawner spawner = Instantiate(Assets.prefabEnemySpawner, transform.position, Quaternion.identity);
			spawner.SpawnEnemy(spawnMinion, () => 
			{
				spawnedEnemies--;
			});
		}

		// Checked once per second, so the boss lands up to a second after the last callback.
		while(spawnedEnemies != 0)
		{
			yield return new WaitForSeconds(1f);
		}

		blobShadow.enabled = true;
		stats.SetInvulnerable(0, false);
		animator.PlayInFixedTime("JumpDown");
		yield return new WaitForSeconds(0.4f);
		entityCollider.isTrigger = false;

		isSpawningMinions = false;
		gameObject.layer = LayerMask.NameToLayer("Enemy");
		// Restarts the AI loop, which was stopped when spawning began.
		StartCoroutine(AIUpdate());
	}

	public override void OnAIDeath()
	{
		// Stops the AI so it neither moves nor attacks during the death animation.
		StopAllCoroutines();
		animator.PlayInFixedTime("Death");
		OnDestroyed.Invoke();
	}
}
