/*
 * Loads the player's skin prefab and exposes its Animator, SkinnedMeshRenderer and
 * FullBodyBipedIK. Each getter loads the skin chosen by the progression module while its cached
 * reference is null. LoadSkin reuses a cached instance whose name equals the skin index, or
 * instantiates and caches a new one. LoadComponents then re-reads the three components and aims
 * the IK left-hand effector at weaponSlot.
 */
using UnityEngine;
using System.Collections.Generic;
using RootMotion.FinalIK;

public class Player_CharacterVisualisation : AppBase
{
    [SerializeField]
    private Transform weaponSlot;
    /// <summary>
    /// Its name is set to the skin index string, which serves as its identity for the
    /// already-loaded check and the cache lookup.
    /// </summary>
    private GameObject loadedSkin;
    [SerializeField]
    private List<GameObject> cachedSkins;
    
    [SerializeField]
    private Animator animator;
    public Animator Animator
    {
        get
        {
            if(animator == null)
            {
                InitializeSkin();
            }

            return animator;
        }
    }

    [SerializeField]
    private SkinnedMeshRenderer skinnedMeshRenderer;
    public SkinnedMeshRenderer SkinnedMeshRenderer
    {
        get
        {
            if (skinnedMeshRenderer == null)
            {
                InitializeSkin();
            }

            return skinnedMeshRenderer;
        }
    }

    private FullBodyBipedIK fullBodyIK;
    public FullBodyBipedIK FullBodyIK
    {
        get
        {
            if (fullBodyIK == null)
            {
                InitializeSkin();
            }
            return fullBodyIK;
        }
    }

    private void InitializeSkin()
    {
        LoadSkin(this.GetModule<Module_DataPlayerSkins>().GetDataByDictionaryIndex(this.GetModule<Module_PlayerProgression>().GetSkin()));
    }

    public void LoadSkin(PlayerSkin_Data _Data)
    {
        // Already loaded
        if(_Data.GetIndex().ToString() == loadedSkin?.name) { return; }

        loadedSkin?.gameObject.SetActive(false);

        // The cache is searched only after some skin has been loaded; the first load always
        // instantiates.
        if (loadedSkin != null)
        {
            string skinName = _Data.GetIndex().ToString();
            if(cachedSkins != null)
            {
                // Reusing cached skin
                for (int i = 0; i < cachedSkins.Count; i++)
                {
                    if (cachedSkins[i].gameObject.name == skinName)
                    {
                        // The outgoing skin is cached, if not already, so switching back later
                        // reuses it.
                        if (!cachedSkins.Contains(loadedSkin)) { cachedSkins.Add(loadedSkin); }
                        loadedSkin = cachedSkins[i];
                        loadedSkin.gameObject.SetActive(true);
                        LoadComponents();
                        return;
                    }
                }
            }
        }

        // A new instance sits at the local origin with identity world rotation and is added to the
        // cache.
        loadedSkin = Instantiate(_Data.skinPrefab, transform);
        loadedSkin.name = _Data.GetIndex().ToString();
        loadedSkin.transform.rotation = Quaternion.identity;
        loadedSkin.transform.localPosition = new Vector3();
        if (cachedSkins == null)
        {
            cachedSkins = new List<GameObject>();
        }
        cachedSkins.Add(loadedSkin);

        LoadComponents();
    }

    /// <summary>
    /// GetComponentInChildren skips inactive objects by default, which is why a reused skin is
    /// activated before this runs; missing components are logged but not fatal.
    /// </summary>
    private void LoadComponents()
    {
        skinnedMeshRenderer = loadedSkin.GetComponentInChildren<SkinnedMeshRenderer>();
        animator = loadedSkin.GetComponentInChildren<Animator>();
        fullBodyIK = loadedSkin.GetComponentInChildren<FullBodyBipedIK>();

        if(skinnedMeshRenderer == null)
        {
            Debug.LogError("Skin Skinned Mesh Renderer is null");
        }
        if (animator == null)
        {
            Debug.LogError("Skin animator is null");
        }
        if (fullBodyIK == null)
        {
            Debug.LogError("Full body IK is null");
        }

        if(fullBodyIK != null)
        {
            fullBodyIK.solver.leftHandEffector.target = weaponSlot;
        }
    }
}
