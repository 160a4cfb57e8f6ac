/*
 * Holds a designer-set list of clips and returns one at random.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SoundCollection", menuName = "Masked/SoundCollection")]
public class SoundCollection : ScriptableObject
{
    [SerializeField]
    private AudioClip[] sounds;

    public int GetLength()
    {
        return sounds.Length;
    }

    /// <summary>
    /// An empty list logs an error and returns null. Random.Range excludes its upper bound, so
    /// every index from 0 to Length-1 can be chosen.
    /// </summary>
    public AudioClip GetRandomSound()
    {
        if (sounds.Length == 0)
        {
            Debug.LogError("Sound collection is empty");
            return null;
        }
        else if(sounds.Length == 1)
        {
            return sounds[0];
        }

        return sounds[Random.Range(0, sounds.Length)];
    }
}
