using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives a UI Image's alpha with DOTween. Fade snaps the image opaque, tweens it to transparent,
/// then disables it. Display snaps it transparent and tweens it opaque, leaving it shown. On Awake
/// it registers itself as the static instance and starts a two-second fade out.
/// </summary>
public class ScreenFadeManager : AppBase
{
    private Image image;
    private InteractionBase interactionBase;

    private static ScreenFadeManager instance;
    private Tweener fadeTweener;

    public static ScreenFadeManager Instance
    {
        get
        {
            return instance;
        }
        set
        {
            // The setter assigns only when no instance exists, but Awake overwrites the field
            // directly, so the most recently awakened manager is the one used.
            if (instance == null)
                instance = value;
        }
    }

    private void Awake()
    {
        instance = this;
        image = GetComponent<Image>();
        interactionBase = GetComponent<InteractionBase>();

        StartCoroutine(FadeOut(2));
    }

    public void Fade(float _duration)
    {
        StopAllCoroutines();
        // Stopping coroutines and completing the running tween first makes a new request jump the
        // old fade to its end instead of running alongside it.
        fadeTweener.Complete();

        SetAlpha(1);
        image.enabled = true;

        // Coroutines cannot start on an inactive object, so an inactive manager keeps the snapped
        // alpha.
        if (gameObject.activeInHierarchy)
            StartCoroutine(FadeOut(_duration));
    }

    public void Display(float _duration)
    {
        StopAllCoroutines();
        fadeTweener.Complete();

        SetAlpha(0);
        image.enabled = true;

        if (gameObject.activeInHierarchy)
            StartCoroutine(FadeIn(_duration));
    }

    public void SetAlpha(float _target)
    {
        Color color = image.color;
        color.a = _target;
        image.color = color;
    }

    IEnumerator FadeOut(float _duration)
    {
        fadeTweener = image.DOFade(0, _duration);
        // Checks each frame until the tween stops playing.
        yield return new WaitUntil(() => fadeTweener.IsPlaying() == false);

        // A disabled Image neither draws nor blocks UI raycasts.
        image.enabled = false;
    }

    IEnumerator FadeIn(float _duration)
    {
        image.enabled = true;
        fadeTweener = image.DOFade(1, _duration);

        yield return new WaitUntil(() => fadeTweener.IsPlaying() == false);
    }
}
