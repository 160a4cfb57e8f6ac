/*
 * Punches its scale by 0.15 per axis over half a second on each hit.
 */
using DG.Tweening;
using UnityEngine;

public class DamageFeedback_ScaleOnhit : AppBase, IDamageable
{
    private Tweener tweener;
    private readonly Vector3 scale = Vector3.one * 0.15f;

   public void OnDamaged(DamageInfo _damageInfo)
   {
       if(tweener != null && tweener.IsPlaying())
       {
           // Completing the running punch first puts the scale back at its start, so hits don't
           // stack.
           tweener.Complete();
       }

        tweener = transform.DOPunchScale(scale, 0.5f, 0, 0);
   }

   public void OnDeath()
   {
        
   }
}
