/*
 * Base data asset with an inspector-set lookup key (default -1) and a dictionary opt-in flag.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class DataContainer<T> : ScriptableObject
{
    [SerializeField] private int index = -1;
    public bool storeInDictionary = true;

    public int GetIndex()
    {
        return index;
    }
}
