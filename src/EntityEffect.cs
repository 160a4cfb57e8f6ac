/*
 * Abstract asset whose subclasses apply an effect to a target GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;

public abstract class EntityEffect : ScriptableObject
{
    public abstract void ApplyEffect(GameObject _targetObject);
}
