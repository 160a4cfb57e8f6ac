/*
 * A Rigidbody projectile that deactivates itself rather than being destroyed, so it can be enabled
 * again. Each enable randomizes its explosion sound and schedules deactivation after seven
 * seconds. Hitting something not tagged like its owner, or receiving a damage request, fires the
 * collision event and deactivates it 1.5 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody))]
public class Projectile : DamageVolume
{
    [SerializeField] private UnityEvent onCollision;
    [SerializeField] private Rigidbody rigidBody;

    [SerializeField] private AudioClip[] explosionSounds;
    [SerializeField] private AudioSource explosionSoundSource;

    private void Awake()
    {
        // Falls back to the required Rigidbody on this object when none is assigned in the
        // inspector.
        if (rigidBody == null)
            rigidBody = GetComponent<Rigidbody>();
    }

    public void SetVelocity(Vector3 _velocity)
    {
        rigidBody.velocity = _velocity;
    }

    private void OnEnable()
    {
        if (explosionSoundSource != null)
        {
            // Pitch varies by up to five percent either way. The int Range excludes its maximum,
            // so any clip can be picked.
            explosionSoundSource.pitch = Random.Range(.95f, 1.05f);
            explosionSoundSource.clip = explosionSounds[Random.Range(0, explosionSounds.Length)];
        }

        // Each enable starts a fresh timer. Timers from an earlier activation ended when the
        // object was deactivated, because coroutines stop on deactivation.
        StartCoroutine(DisableAfterTime(7));
    }

    public override void OnDamageRequested(Stats _stats)
    {
        onCollision.Invoke();
        StartCoroutine(DisableAfterTime(1.5f));
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Contacts with objects that share the owner's tag are ignored.
        if (collision.transform.CompareTag(owner.tag))
            return;

        onCollision.Invoke();
        // Several hits start several timers, and whichever finishes first disables the object.
        StartCoroutine(DisableAfterTime(1.5f));
    }

    private IEnumerator DisableAfterTime(float _time)
    {
        yield return new WaitForSeconds(_time);

        this.gameObject.SetActive(false);
    }
}
