/*
 * Experience pickup. When enabled it is thrown upward with an integer impulse of 3 to 5 plus a
 * random offset. After 0.25 s it becomes solid. After another 0.5 to 0.75 s it turns into a
 * kinematic trigger and glides to 0.35 above the player. Pickup can always happen, and OnPickup
 * adds nothing of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class ExperienceOrb : ItemBase
{
    [SerializeField]
    ParticleSystem baseParticleSystem;

    protected override void OnEnabled()
    {
        // It starts as a trigger so it does not collide during the first 0.25 s of the throw.
        Collider.isTrigger = true;
        RigidBody.AddForce(new Vector3(0, Random.Range(3, 6), 0) + Random.insideUnitSphere, ForceMode.Impulse);
        StartCoroutine(MoveToPlayer());
    }

    protected override void OnPickup(Player _player)
    {

    }

	public override bool ObtainPickupRequirement(Player _player)
	{
		return true;
	}

	private IEnumerator MoveToPlayer()
    {
        yield return new WaitForSeconds(0.25f);
        Collider.isTrigger = false;
        yield return new WaitForSeconds(Random.Range(0.5f, 0.75f));
        // Kinematic mode stops physics from fighting the scripted movement toward the player.
        RigidBody.isKinematic = true;
        Collider.isTrigger = true;
        var getPlayer = GetModule<Module_PlayerContext>().GetPlayer();

        float t = 0;

        while (t < 1f)
        {
            // Each frame covers fraction t of the remaining gap while t rises by frame time. The
            // approach speeds up and has nearly closed when t reaches one, about one second.
            transform.position = Vector3.Lerp(transform.position, getPlayer.transform.position + Vector3.up * 0.35f, t);
            t += Time.deltaTime;
            yield return null;
        }
    }
}
