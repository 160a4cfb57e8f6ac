/*
 * Shows a boss's health on a slider that fades in when enabled and fades out on death. AddListener
 * must be called with the boss's Stats to register for damage and heal callbacks and to set the
 * slider range. After that, damage and healing tween the slider to the new current HP over a
 * quarter second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HealthBarBoss : AppBase, IDamageable, IHealable
{
    [SerializeField] private Slider slider;
    [SerializeField] private CanvasGroup canvasGroup;

    private void Awake()
    {
        canvasGroup.alpha = 0;
    }

    private void OnEnable()
    {
        canvasGroup.DOFade(1, 1);
    }
    
    public void AddListener(Stats _stats)
    {
        _stats.AddListener(this,this);
        slider.maxValue =  _stats.MaxHP;
        slider.value = _stats.MinHP;
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        slider.DOValue(_damageInfo.MinHP,.25f);
    }

    public void OnDeath()
    {
        canvasGroup.DOFade(0, .5f);
    }

    public void OnHealed(float _minhp, float _maxhp)
    {
        slider.DOValue(_minhp,.25f);
    }
}
