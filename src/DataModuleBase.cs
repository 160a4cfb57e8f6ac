/*
 * A module that serves an inspector-filled array of data assets in three ways: by array position,
 * by each asset's own key, or at random. OnModuleInitialized builds the key dictionary, so key
 * lookups work only after initialization. Array and random access read the array directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class DataModuleBase<T> : AppModule where T : DataContainer<T>
{
    [SerializeField] private T[] data;

    private Dictionary<int, T> dataDictionary;

    protected override void OnModuleInitialized()
    {
        base.OnModuleInitialized();

        dataDictionary = new Dictionary<int, T>();

        // Skips assets that opt out. When two assets share a key, the first in array order is kept
        // and later ones are only logged.
        for (int i = 0; i < data.Length; i++)
        {
            if (!data[i].storeInDictionary)
                continue;

            if (dataDictionary.ContainsKey(data[i].GetIndex()))
            {
                Debug.LogFormat("{0} is a duplicate", data[i].name);
                continue;
            }

            dataDictionary.Add(data[i].GetIndex(), data[i]);
        }
    }

    public int GetLength()
    {
        return data.Length;
    }

    public T GetDataByArrayIndex(int _index)
    {
        // A negative position or one past the end returns null.
        if (_index < data.Length && _index >= 0)
        {
            return data[_index];
        }

        return null;
    }

    public T GetDataByDictionaryIndex(int _index)
    {
        if (dataDictionary.ContainsKey(_index))
        {
            return dataDictionary[_index];
        }

        return null;
    }

    public T GetRandomData(System.Random _rnd)
    {
        // Next excludes its upper bound, so the result spans 0 to Length-1.
        return data[_rnd.Next(0, data.Length)];
    }

    public T GetRandomData()
    {
        // The int overload of Random.Range also excludes its maximum.
        return data[UnityEngine.Random.Range(0, data.Length)];
    }
}
