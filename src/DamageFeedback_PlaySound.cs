/*
 * Plays a random hit or death sound through the sound module, skipping collections that are unset
 * or empty.
 */
using System;
using UnityEngine;

public class DamageFeedback_PlaySound : AppBase, IDamageable
{
    [SerializeField] private SoundCollection hitSounds;
    [SerializeField] private SoundCollection deathSounds;

    [SerializeField] private float deathSoundPitch = 1f;

    private Module_Sound moduleSound;

    void Awake()
    {
        moduleSound = this.GetModule<Module_Sound>();
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        if(hitSounds != null && hitSounds.GetLength() > 0)
        {
            moduleSound.PlayEnemySound(hitSounds.GetRandomSound(), UnityEngine.Random.Range(0.9f, 1.1f));
        }
    }

    public void OnDeath()
    {
        if(deathSounds != null && deathSounds.GetLength() > 0)
        {
            // The death pitch is deathSoundPitch times 0.95 to 1.05, so 1.2 yields 1.14 to 1.26.
            // That is a narrower spread than the 0.9 to 1.1 used for hits.
            moduleSound.PlayEnemySound(deathSounds.GetRandomSound(), deathSoundPitch * UnityEngine.Random.Range(0.95f, 1.05f));
        }
    }
}
