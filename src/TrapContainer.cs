/*
 * Keeps a list of traps and switches them on or off together, skipping any that are not active in
 * the hierarchy, such as traps still hidden by their room.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class TrapContainer : MonoBehaviour
{
    [SerializeField] private TrapBase[] traps;

    /// <summary>
    /// Editor button that fills the list from child objects, inactive ones included.
    /// </summary>
    [Button(ButtonSizes.Medium)]
    private void GetChildTransformTraps()
    {
        traps = GetComponentsInChildren<TrapBase>(true);
    }

    public void ToggleTraps(bool _toggle)
    {
        for (var i = 0; i < traps.Length; i++)
        {
            if (!traps[i].gameObject.activeInHierarchy) continue;
            traps[i].OnToggleTrap(_toggle);
        }
    }
}
