/*
 * Plays step and fall sounds through the parent's AudioSource, with pitch randomized between 0.95
 * and 1.05. Step and FallHit are parameterless private methods, the form that Unity animation
 * events can call by name.
 */
using UnityEngine;

public class Enemy_EvilKnight_AnimationSounds : MonoBehaviour
{
    [SerializeField]
    AudioClip[] steps;
    [SerializeField]
    AudioClip fallHit;
    AudioSource audioSource;

    void Awake()
    {
		audioSource = gameObject.GetComponentInParent<AudioSource>();
    }

    void Step()
    {
        // Pitch is a property of the shared source, so it stays set until the next call changes
        // it.
        audioSource.pitch = Random.Range(0.95f, 1.05f);
        // Integer Random.Range excludes the array length, so the index is always valid when steps
        // is non-empty.
        audioSource.PlayOneShot(steps[Random.Range(0, steps.Length)]);
    }

    void FallHit()
    {
        audioSource.pitch = Random.Range(0.95f, 1.05f);
        audioSource.PlayOneShot(fallHit);
    }
}
