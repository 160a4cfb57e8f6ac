using UnityEngine;

/// <summary>
/// Sits on a weapon prefab and names the data it belongs to.
/// </summary>
public class Weapon : MonoBehaviour
{
    [SerializeField]
    private Weapon_Data data;

    public Weapon_Data Data => data;
}
