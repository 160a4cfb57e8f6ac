/*
 * Module asset that serves the configured player skin data assets.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "Module Powerups", menuName = "Masked/Modules/PlayerSkins")]
public class Module_DataPlayerSkins : DataModuleBase<PlayerSkin_Data>
{
}
