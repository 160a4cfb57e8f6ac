/*
 * Swings a scythe's world z angle between the swingBounds angles, shaped by swingCurve, with a
 * shadow that slides and fades in step. Each instance picks a random speed once in Awake, so
 * scythes fall out of sync. Turning the trap off makes its collider solid and eases the swing to a
 * stop over three seconds; turning it on restores the trigger and the full motion.
 */
using System;
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class Trap_Scythe : TrapBase
{
    [SerializeField, MinMaxSlider(-180, 180, true)]
    private Vector2 swingBounds;

    [SerializeField] private AnimationCurve swingCurve;
    [SerializeField, MinMaxSlider(0, 5, true)] private Vector2 speedRange;

    private float speed;
    private Vector3 shadowStartPosition;


    [SerializeField] private SpriteRenderer shadow;
    [SerializeField] private float shadowOffsetMultiplier;

    private Collider damageCollider;

    private float center;

    private Color shadowColor = Color.white;
    private float timeMultiplier = 1;

    private void Awake()
    {
        shadowStartPosition = shadow.transform.localPosition;
        speed = UnityEngine.Random.Range(speedRange.x, speedRange.y);
        damageCollider = GetComponent<Collider>();
    }

    private void Update()
    {
        // Phase follows the sine from 0 to 1: when Time.time times speed equals pi/2, sin is 1 and
        // phase is 1. timeMultiplier scales it toward 0 while the trap stops.
        var phase = ((Mathf.Sin(Time.time * speed) * 0.5f + 0.5f)) * timeMultiplier;

        var rotation = transform.rotation;
        var eulerAngles = rotation.eulerAngles;
        // While stopping, center rises to 0.5 as phase falls to 0, so the curve is finally sampled
        // at 0.5 and the blade holds that angle.
        eulerAngles.z = Mathf.Lerp(swingBounds.x, swingBounds.y, swingCurve.Evaluate(phase + center));
        rotation.eulerAngles = eulerAngles;

        transform.rotation = rotation;

        shadow.transform.localPosition = new Vector3((phase - 0.5f) * shadowOffsetMultiplier,
            shadowStartPosition.y, shadowStartPosition.z);

        // Alpha is 0.25 minus the distance of phase from 0.5: 0.25 at mid-swing, 0 at phases 0.25
        // and 0.75, and below zero toward the ends.
        shadowColor.a = ((Mathf.Abs(phase - 0.5f) * -1) + 0.25f);
        shadow.color = shadowColor;
    }


    public override void OnToggleTrap(bool _toggle)
    {
        if (!_toggle)
        {
            StartCoroutine(StopTrapCoroutine());
        }
        else
        {
            damageCollider.isTrigger = true;
            // Cancels a stop still under way and restores the full swing.
            StopAllCoroutines();
            timeMultiplier = 1;
            center = 0;
            // Re-enables Update, which StopTrapCoroutine turns off when it finishes.
            enabled = true;
            return;
        }
    }

    private IEnumerator StopTrapCoroutine()
    {
        damageCollider.isTrigger = false;
        var t = 0f;
        // Eases over three seconds: at t = 1.5, the multiplier is 0.5 and center is 0.25.
        while (t < 3)
        {
            yield return null;
            timeMultiplier = Mathf.Lerp(1, 0f, t / 3f);
            center = Mathf.Lerp(0, .5f, t/3f);
            t += Time.deltaTime;
        }

        enabled = false;
        shadow.DOColor(shadowColor, .5f);
    }
    
}
