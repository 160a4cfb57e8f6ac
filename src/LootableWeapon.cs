/*
 * Weapon pedestal. A weapon is placed under prefabHolder: from weaponData at Start when
 * reactToGeneration is off, or from random weapon data when its room loads. Interacting swaps it
 * with the player's weapon. The holder's first child is then taken as the new display, its
 * transform is reset, the outline glow is rebuilt over the new meshes, and a random loot sound may
 * play.
 */
using UnityEngine;

public class LootableWeapon : AppBase, IInteractable, IReactToRoom
{
    [SerializeField]
    Weapon_Data weaponData;
    [SerializeField]
    Transform prefabHolder;
    GameObject prefab;
    InteractionEffect_OutlineGlow outlineGlow;
    [SerializeField]
    bool reactToGeneration = true;
    [SerializeField]
    SoundCollection lootSounds = null;

    void Start()
    {
        if (!reactToGeneration)
        {
            LoadWeapon(weaponData);
        }
    }

    void LoadWeapon(Weapon_Data _weaponData)
    {
        // The instance is parented after creation, so ResetPrefabTransform then snaps it to the
        // holder.
        prefab = Instantiate(_weaponData.WeaponPrefab);
        prefab.transform.SetParent(prefabHolder);
        ResetPrefabTransform();
        // The glow must rebuild its renderer list because the weapon's meshes did not exist when
        // it started.
        outlineGlow = GetComponent<InteractionEffect_OutlineGlow>();
        outlineGlow.UpdateRenderHierarchy();
    }
	
	public void OnInteract()
	{
        // The outline is turned off before the swap so the old weapon's renderers get their
        // original material back.
        outlineGlow.OnInteractRange(false);
        Player getPlayer = GetModule<Module_PlayerContext>().GetPlayer();
        getPlayer.SwapWeapon(prefab, prefabHolder.gameObject);
        // After the swap, the holder's first child is taken as the weapon now on display.
        prefab = prefabHolder.transform.GetChild(0).gameObject;
        ResetPrefabTransform();
        outlineGlow.UpdateRenderHierarchy();
        // The outline is switched back on over the newly gathered renderers.
        outlineGlow.OnInteractRange(true);

        if (lootSounds != null)
        {
            GetModule<Module_Sound>().PlayPlayerSound(lootSounds.GetRandomSound(), Random.Range(0.8f, 1.0f), 1f);
        }
	}

    void ResetPrefabTransform()
    {
        // The weapon sits at the holder's origin with no rotation and unit scale, whatever
        // transform it had before.
        prefab.transform.localPosition = Vector3.zero;
        prefab.transform.localRotation = Quaternion.identity;
        prefab.transform.localScale = Vector3.one;
    }

	public void OnInteractRange(bool _interacting)
	{
		
	}

	public void OnRoomLoaded(Room _room, System.Random _rnd)
	{
        LoadWeapon(GetModule<Module_DataWeapons>().GetRandomData());
	}

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {

    }
}
