/*
 * Asset describing one purchasable player skin: its prefab, display name and cost, keyed through
 * DataContainer.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "CharacterSkinData", menuName = "Game/CharacterSkinData")]
public class PlayerSkin_Data : DataContainer<PlayerSkin_Data>
{
    public GameObject skinPrefab;
    public string skinName;
    public int skinCost;
}
