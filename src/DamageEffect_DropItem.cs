/*
 * Spawns items when its object is damaged or dies, depending on the chosen requirement. Awake
 * picks one entry once, weighting each entry by its dropChance, so the object drops the same kind
 * of item for its whole lifetime. On the matching event, Drop rolls that entry's dropChance again
 * as a percent. On success a coroutine spawns a random count of items, either from a pool or by
 * instantiating a prefab, with an optional pause of dropInterval between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class DamageEffect_DropItem : MonoBehaviour, IDamageable
{
    [Serializable] public class DroppableObject
    {
        public bool usePool;

        [AssetList(Path = "Resources/Pools/")] [ShowIf("usePool", true)] public ScriptablePoolContainer pool;

        [AssetList(Path = "Prefabs/Items/")] [HideIf("usePool", true)] public GameObject droppableObject;

        [Range(0, 100)] public float dropChance;
        public Vector2 dropAmount = new Vector2(1f, 1f);
    }

    [SerializeField] private DroppableObject[] droppableObjects;
    
    public enum Requirement { Death, Damaged };

    /// <summary>
    /// Each entry's share of the summed dropChance, filled only when there are two or more entries.
    /// </summary>
    private float[] weights;

    [SerializeField] private Requirement requirement;

    [SerializeField] private float dropInterval;

    /// <summary>
    /// -1 means no entry was picked, which makes Drop do nothing.
    /// </summary>
    private int dropID = -1;

    private void Awake()
    {
       if(droppableObjects.Length > 1)
       { 
           float sumOfWeights = 0f;

           for(int i = 0; i < droppableObjects.Length; i++)
           {
            sumOfWeights += droppableObjects[i].dropChance;
           }

           weights = new float[droppableObjects.Length];

           for(int i = 0; i < weights.Length; i++)
           {
               weights[i] = droppableObjects[i].dropChance / sumOfWeights;
           }

           // A random fraction from 0 to 0.99. The entry in whose cumulative share it falls is picked.
           float roll = UnityEngine.Random.Range(0, 100) * 0.01f;
           // Defaults to the last entry, so a roll past the summed shares from float rounding
           // still picks something.
           int pickedIndex = weights.Length - 1;
           float cumulativeShare = 0f;

           for(int i = 0; i < weights.Length; i++)
           {
               cumulativeShare += weights[i];

               // Example: chances 50 and 25 give weights 0.667 and 0.333, so a roll of 0.70 passes
               // the first share and lands on entry 1.
               if(roll < cumulativeShare)
               {
                   pickedIndex = i;
                   break;
               }
           }

           dropID = pickedIndex;
       }

       else if(droppableObjects.Length == 1)
       {
           dropID = 0;
       }

       else
       {
           Debug.LogFormat("Object {0} has drop effect but no objects selected.", gameObject.name);
       }
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
       Drop(Requirement.Damaged);   
    }

    public void OnDeath()
    {
        Drop(Requirement.Death);
    }

    private void Drop(Requirement _event)
    {
        if(_event == requirement && dropID != -1)
        {
            if(droppableObjects == null || droppableObjects.Length == 0) 
            {
                Debug.LogFormat("Missing droppableObject reference in DamageEffect_DropItem {0}", gameObject.name);
                return;
            }

            // The integer Range returns 0 to 99, so a dropChance of 100 always drops and 0 never
            // does.
            if(UnityEngine.Random.Range(0, 100) < droppableObjects[dropID].dropChance)
            {
                StartCoroutine(DropCoroutine());
            }
        }
    }

    IEnumerator DropCoroutine()
    {
        float amount = UnityEngine.Random.Range(droppableObjects[dropID].dropAmount.x, droppableObjects[dropID].dropAmount.y);
        // The loop runs while i is below the float amount, so the count is amount rounded up: a
        // range of 1 to 3 that rolls 2.3 spawns three items.
        for(int i = 0; i < amount; i++)
        {
            if(droppableObjects[dropID].usePool)
            {
                GameObject instance = droppableObjects[dropID].pool.Retrieve(transform.position, transform.rotation);
                // Pooled items get their rotation reset after retrieval, while instantiated ones
                // keep this object's rotation.
                instance.transform.rotation = Quaternion.identity;
            }
            else
            {
                Instantiate(droppableObjects[dropID].droppableObject, transform.position, transform.rotation);
            }

            if(dropInterval != 0f)
            {
                yield return new WaitForSeconds(dropInterval);
            }
        }
        
    }
}
