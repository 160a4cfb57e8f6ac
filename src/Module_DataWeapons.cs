/*
 * Module asset that serves the configured weapon data assets.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "Module Weapons", menuName = "Masked/Modules/Weapons")]
public class Module_DataWeapons : DataModuleBase<Weapon_Data>
{
}
