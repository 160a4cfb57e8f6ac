/*
 * A world-space health bar that registers with the Stats in its parents, then detaches and stays
 * hidden until a hit leaves health above zero. Each such hit shows it, eases the slider to the new
 * value, flashes the fill white and fades it out after two quiet seconds. Healing does the same
 * without the flash, and death hides it. Update keeps the bar above the owner at a height taken
 * from the owner's collider.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : AppBase, IDamageable, IHealable
{
    private Slider slider;
    private CanvasGroup canvasGroup;

    private Stats owner;

    private float height;

    [SerializeField] private Image healthBarImage;

    private Collider collider;
    private Color healthBarColor;

    private void Start()
    { 
        slider = GetComponentInChildren<Slider>();
        canvasGroup = slider.gameObject.GetComponent<CanvasGroup>();
        owner = GetComponentInParent<Stats>();
        collider = owner.GetComponentInChildren<Collider>();

        UpdateHeight();

        owner.AddListener(this, this, null);

        slider.maxValue = owner.MaxHP;
        slider.value = owner.MinHP;
        healthBarColor = healthBarImage.color;

        // Unparenting frees the bar from the owner's transform, so Update places it by hand
        // instead.
        transform.SetParent(null);
        gameObject.SetActive(false);
    }

    private void UpdateHeight()
    {
        // The collider transform's y plus 2.5 half-heights: a transform at y 1 with extents 1 puts
        // the bar at 3.5.
        height = collider.transform.position.y + collider.bounds.extents.y * 2.5f;
    }

    private void Update()
    {
        Vector3 position = owner.transform.position;
        position.y = height;

        transform.position = position;

    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        UpdateHeight();

        if(_damageInfo.MinHP > 0)
        {
            if(!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            
            // Stopping the previous EaseHealth before it fades keeps the bar fully visible while
            // hits keep coming within two seconds.
            StopAllCoroutines();
            StartCoroutine(EaseHealth(_damageInfo.MinHP, _damageInfo.MaxHP));
            StartCoroutine(FlashHealth());
        }
    }

    IEnumerator EaseHealth(float _minhp, float _maxhp)
    {        
        canvasGroup.alpha = 1;
        slider.maxValue = _maxhp;

        Tweener tweener = slider.DOValue(_minhp, 0.05f);

        yield return new WaitUntil(() => tweener.IsPlaying() == false);
        yield return new WaitForSeconds(2f);

        // The fade leaves the object active at zero alpha, and the next damage or heal sets alpha
        // back to 1.
        canvasGroup.DOFade(0, 0.25f);
    }

    public void OnDeath()
    {
        slider.value = 0;
        gameObject.SetActive(false);
    }

    IEnumerator FadeOut()
    {
        while(canvasGroup.alpha != 0)
        {
            yield return null;
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0, Time.deltaTime * 5f);
        }

        gameObject.SetActive(false);
    }

    IEnumerator FlashHealth()
    {
        healthBarImage.color = healthBarColor;

        Tween tweener = healthBarImage.DOColor(Color.white, 0.15f);

        yield return new WaitUntil(() => tweener.IsPlaying() == false);

        healthBarImage.DOColor(healthBarColor, 0.15f);
    }

    public void OnHealed(float _minhp, float _maxhp)
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
            
        StopAllCoroutines();
        StartCoroutine(EaseHealth(_minhp, _maxhp));
    }
}
