using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sphere that damages every Stats on an object with the target tag inside its radius, once per
/// activation. It starts hitting after its delay and deactivates itself after its duration
/// (0: it stays until something disables it).
/// </summary>
public class DamageVolume : AppBase
{
    [SerializeField]
    private float damage = 1f;
    [SerializeField, Tooltip("Seconds after activation before the volume starts to hit.")]
    private float delay = 0f;
    [SerializeField, Tooltip("Seconds the volume hits before it deactivates; 0 keeps it until disabled.")]
    private float duration = 0f;
    [SerializeField]
    private float radius = 0.5f;
    [SerializeField]
    private string targetTag = "Player";

    /// <summary>
    /// The object the damage comes from; the hit's cause.
    /// </summary>
    public GameObject owner;

    private IDamageCallback callBack;
    private List<Stats> damagedTargets = new List<Stats>();
    private float activeTime;

    /// <summary>
    /// Sets the volume up and activates it, starting a new activation.
    /// </summary>
    /// <param name="_damage">Damage to each target.</param>
    /// <param name="_delay">Seconds before the first hit.</param>
    /// <param name="_duration">Seconds it hits before deactivating; 0 until disabled.</param>
    /// <param name="_radius">Radius of the sphere.</param>
    /// <param name="_targetTag">Tag of the objects it damages.</param>
    /// <param name="_owner">The cause of the damage.</param>
    public void Configure(float _damage, float _delay, float _duration, float _radius, string _targetTag, GameObject _owner)
    {
        damage = _damage;
        delay = _delay;
        duration = _duration;
        radius = _radius;
        targetTag = _targetTag;
        owner = _owner;

        ResetActivation();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The listener told about each hit that did damage.
    /// </summary>
    public void SetCallBack(IDamageCallback _callBack)
    {
        callBack = _callBack;
    }

    /// <summary>
    /// Runs for every target the volume tries to damage, hit or not.
    /// </summary>
    public virtual void OnDamageRequested(Stats _stats)
    {
    }

    private void ResetActivation()
    {
        damagedTargets.Clear();
        activeTime = 0f;
    }

    private void OnDisable()
    {
        ResetActivation();
    }

    private void Update()
    {
        activeTime += Time.deltaTime;
        if (activeTime < delay)
        {
            return;
        }

        DamageTargets();

        if (duration > 0f && activeTime >= delay + duration)
        {
            gameObject.SetActive(false);
        }
    }

    private void DamageTargets()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
        GameObject cause = owner != null ? owner : gameObject;

        for (int i = 0; i < colliders.Length; i++)
        {
            GameObject target = colliders[i].gameObject;
            if (!string.IsNullOrEmpty(targetTag) && !target.CompareTag(targetTag))
            {
                continue;
            }

            Stats stats = target.GetComponent<Stats>();
            if (stats == null)
            {
                stats = target.GetComponentInParent<Stats>();
            }

            if (stats == null || damagedTargets.Contains(stats))
            {
                continue;
            }

            damagedTargets.Add(stats);

            DamageInfo info = stats.Damage(damage, colliders[i].transform.position, cause);
            if (info != null && callBack != null)
            {
                callBack.OnDamageDone(stats, info, true);
            }

            OnDamageRequested(stats);

            // A request may end the activation (a projectile hiding itself).
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
        }
    }
}
