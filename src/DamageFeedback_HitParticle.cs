/*
 * Keeps one child particle instance and replays it at each hit point, turned to face away from
 * this object's position.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class DamageFeedback_HitParticle : AppBase, IDamageable
{
    [SerializeField] [AssetList(Path = "Prefabs/Particles/Impacts")] private ParticleSystem particlePrefab;
    private ParticleSystem particleInstance;

   void Awake()
   {
        particleInstance = Instantiate(particlePrefab, transform);
   }

   public void OnDamaged(DamageInfo _damageInfo)
   {
        particleInstance.transform.position = _damageInfo.Hitlocation;

        // LookRotation of a zero vector is invalid, so a hit exactly at the pivot keeps the
        // previous rotation.
        if(_damageInfo.Hitlocation - transform.position != Vector3.zero)
        {
            particleInstance.transform.rotation = Quaternion.LookRotation(_damageInfo.Hitlocation - transform.position);
        }

        particleInstance.Play(true);
   }

   public void OnDeath()
   {
        
   }
}
