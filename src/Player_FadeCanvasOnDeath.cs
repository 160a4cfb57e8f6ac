/*
 * When the player dies, fades this object's CanvasGroup to transparent over one second and stops
 * it from taking input.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent (typeof (Canvas))]
public class Player_FadeCanvasOnDeath : MonoBehaviour, IDamageable
{
    private CanvasGroup canvasGroup;

    private void Awake ()
    {
        canvasGroup = gameObject.GetComponent <CanvasGroup>();
    }

    public void OnDamaged (DamageInfo _damageInfo)
    {
    }

    public void OnDeath ()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.DOFade (0f, 1f);
    }
}
