/*
 * Hides its object on death and ignores damage, through the IDamageable callbacks.
 */
using UnityEngine;

public class DamageEffect_DisableOnDeath : MonoBehaviour, IDamageable
{
   public void OnDamaged(DamageInfo _damageInfo)
   {
        
   }

   public void OnDeath()
   {
        gameObject.SetActive(false);
   }
}
