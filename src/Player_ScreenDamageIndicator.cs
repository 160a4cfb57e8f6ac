/*
 * Pulses a full-screen damage overlay when the player takes a hit that leaves health above zero,
 * then hides it.
 */
using System.Collections;
using UnityEngine;

public class Player_ScreenDamageIndicator : MonoBehaviour, IDamageable
{
    private CanvasGroup canvasGroup;

    private void Awake () 
    {
        canvasGroup = GetComponent <CanvasGroup>();
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        if(_damageInfo.MinHP > 0f)
        {
            gameObject.SetActive (true);
            // A new hit restarts the pulse instead of running a second one alongside it.
            StopAllCoroutines ();
            StartCoroutine (PulseCanvasGroup());
        }
    }

    private IEnumerator PulseCanvasGroup()
    {
        float time = 0f;

        while(time < 1f)
        {
            yield return null;
            // time advances at twice real speed, so PingPong takes alpha from 0 to 0.5 and back
            // over 0.5 s.
            canvasGroup.alpha = Mathf.PingPong (time, 0.5f);
            time += Time.deltaTime * 2f;
        }

        gameObject.SetActive (false);
    }

    public void OnDeath() { }
}
