/*
 * Scatters particle systems over the root collider's surface in Awake and parents them to this
 * object. On death it plays random ones in a short burst, and it ignores damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class DamageFeedback_DeathParticle : AppBase, IDamageable
{
    [SerializeField] [AssetList(Path = "Prefabs/Particles/Impacts")] private ParticleSystem particlePrefab;
   [SerializeField] private float particles;

   [SerializeField] private int loops;

    private Collider entityCollider;
    List<ParticleSystem> particleInstances = new List<ParticleSystem>();

   void Awake()
   {
        // The collider is looked up on the root object, not on this one. Without it, or with a
        // particle count of zero or less, no instances are made and death plays nothing.
        entityCollider = transform.root.GetComponent<Collider>();

        if(!entityCollider || particles <= 0)
        {
            Debug.LogFormat("Attached Death Particle to object {0}, but there is no collider or too low particle count", gameObject.name);
            return;
        }

        for(int i = 0; i < particles; i++)
        {   
            // Each instance sits at the collider point nearest a random spot within 5 units of
            // this object. The count is particles rounded up, since the loop compares an int to a
            // float.
            ParticleSystem instance = Instantiate(particlePrefab, entityCollider.ClosestPoint(transform.position + UnityEngine.Random.insideUnitSphere * 5), Quaternion.identity);
            instance.transform.SetParent(transform);
            particleInstances.Add(instance);
        }

   }

   public void OnDamaged(DamageInfo _damageInfo)
   {
        
   }

   public void OnDeath()
   {
        StartCoroutine(OnDeathCoroutine());
   }

    IEnumerator OnDeathCoroutine()
    {
        // Fires loops times, 0.01 to 0.05 seconds apart, or never when no instance was made. The
        // same instance may be picked more than once.
        for(int i = 0;  i < loops && particleInstances.Count > 0; i++)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f, 0.05f));
            particleInstances[UnityEngine.Random.Range(0, particleInstances.Count)].Play();
        }
    }
}
