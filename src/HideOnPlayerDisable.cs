/*
 * Mirrors player activation onto this object. Unity's null check skips destroyed components.
 */
using UnityEngine;

public class HideOnPlayerDisable : MonoBehaviour, IPlayerActivation
{
    public void OnSetActive(bool _set)
    {
        if (this != null)
        {
            gameObject.SetActive(_set);
        }
    }
}
