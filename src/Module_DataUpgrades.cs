/*
 * Module asset that serves the configured upgrade data assets.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "Module Upgrades", menuName = "Masked/Modules/Upgrades")]
public class Module_DataUpgrades : DataModuleBase<Upgrade_Data>
{

}
