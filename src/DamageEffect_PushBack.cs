/*
 * Knocks its object away from a hit while health is above zero, easing it across the NavMesh by
 * warping the NavMeshAgent. Once health reaches zero it turns off gravity and makes the Rigidbody
 * kinematic. A new hit or death stops any push in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Rigidbody))]
public class DamageEffect_PushBack : MonoBehaviour, IDamageable
{
    private Rigidbody rigidBody;
    private NavMeshAgent navMeshAgent;
    [SerializeField] private float distance;

    void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();
        navMeshAgent = GetComponent<NavMeshAgent>();
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        if(_damageInfo.MinHP > 0)
        {
            if(rigidBody != null)
            {
                StopAllCoroutines();
                StartCoroutine(EasePosition(_damageInfo.Causelocation));
            }
        }
        else
        {
            rigidBody.useGravity = false;
            rigidBody.isKinematic = true;
            StopAllCoroutines();
        }
    }

    IEnumerator EasePosition(Vector3 _hitlocation)
    {
        Vector3 hitLocation = _hitlocation;
        // Flattening the hit point to this object's height keeps the push horizontal.
        hitLocation.y = transform.position.y;

        Vector3 startPostion = transform.position;
        Vector3 targetPosition = (transform.position - hitLocation).normalized * distance + transform.position;

        float ease = 0f;

            while(ease < 1f)
            {        
                // Each frame covers 15% of the remaining gap, so with distance 2 the first steps
                // move 0.3 and then 0.255. The loop ends after about one second of frames, or at
                // once when Warp fails.
                if(navMeshAgent.Warp(transform.position + (targetPosition - transform.position) * 0.15f))
                {
                    transform.position = navMeshAgent.nextPosition;
                    ease += Time.deltaTime;

                    yield return null;
                }
                else
                {
                    ease = 1f;
                }
            }
    }

    public void OnDeath()
    {
        StopAllCoroutines();
    }
}
