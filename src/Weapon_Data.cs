/*
 * Asset describing one weapon: three attack animation clips, a prefab, cost, display name, stat
 * modifier, stat effects and a continuous-attack flag. All are set in the inspector and exposed
 * read-only.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "WeaponData", menuName = "Masked/Weapons/Weapon")]
public class Weapon_Data : DataContainer<Weapon_Data>
{
    [SerializeField] private AnimationClip weaponAttack = null;
    [SerializeField] private AnimationClip weaponAttackSecondary = null;
    [SerializeField] private AnimationClip weaponAttackStab = null;

    [SerializeField] private GameObject weaponPrefab;

    [SerializeField] private int cost;

    /// <summary>
    /// This field hides the inherited Object.name within this class. Code that reaches the object
    /// through a base type, such as the duplicate log in DataModuleBase, still reads the asset
    /// name.
    /// </summary>
    [SerializeField] private string name;

    [SerializeField] private StatModifier weaponStatModifier;
    [SerializeField] private StatEffect[] statEffects;

    [SerializeField] private bool continuusAttacks = false;

    public AnimationClip WeaponAttack { get => weaponAttack; }
    public AnimationClip WeaponAttackSecondary { get => weaponAttackSecondary; }
    public AnimationClip WeaponAttackStab { get => weaponAttackStab; }
    public GameObject WeaponPrefab { get => weaponPrefab; }
    public int Cost { get => cost; }
    public string Name { get => name; }
    public StatModifier WeaponStatModifier { get => weaponStatModifier; }
    public StatEffect[] StatEffects { get => statEffects; }
    public bool ContinuusAttacks { get => continuusAttacks; }
}
