/*
 * Module asset that serves the configured powerup data assets.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "Module Powerups", menuName = "Masked/Modules/Powerups")]
public class Module_DataPowerups : DataModuleBase<Powerup_Data>
{
}
