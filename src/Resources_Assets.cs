/*
 * Inspector-filled asset holding shared sounds, prefabs, shaders, materials, sprites and animation
 * clips, created from the Game/Assets menu. Code reads the fields directly; only GetRandomPrefab
 * adds behaviour.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "Assets", menuName = "Game/Assets")]
public class Resources_Assets : ScriptableObject
{
    [Header("Sounds")]
    public AudioClip[] criticalHits;
    public AudioClip defeatMusic;

    public AudioClip doorClose;

    public AudioClip[] playerSteps;

    public AudioClip[] playerSwordAttacks;
    public AudioClip[] playerRolls;
    public AudioClip playerFallStep;
    public AudioClip onRoomClear;

    public AudioClip[] onHit;

    public AudioClip[] hitSounds;

    public AudioClip onEnemyDeath;

    public AudioClip sound_Defeat;
    public AudioClip sound_DoorOpen;

    /// <summary>
    /// Prefab fields are typed by component, so the inspector only accepts objects that carry
    /// DamageVolume or Player.
    /// </summary>
    [Header("Prefabs")]
    public DamageVolume prefabDamageVolume;
    public DamageVolume prefabDamageVolume_GroundHit;
    public Player prefabPlayer;

    [Header("Shaders")]
    public Shader hitShader;
    public Shader invisShader;
    public Shader diffuseShader;
    public Shader lookThroughShader;
    public Shader outlineShader;

    [Header("Materials")]
    public Material material_TreasureDoor;
    public Material material_BossDoor;

    [Header("Sprites")]
    public Sprite heartEmpty;
    public Sprite heartHalf;
    public Sprite heartFull;

    public Sprite expSprite;
    public Sprite goldSprite;

    [Header("GameObjects")]
    public GameObject prefabCoin;
    public GameObject prefabKey;
    public GameObject prefabHeart;
    public GameObject prefabChest;

    public EnemySpawner prefabEnemySpawner;

    [Header("Audio")]
    public AudioClip sound_startspawn;
    public AudioClip sound_endspawn;
    public AudioClip sound_uiButton;

    [Header("Material")]
    public Material lookThroughMaterial;

    [Header("Animation")]
    public AnimationClip swordSwingNormal;
    public AnimationClip swordSwingSecond;
    public AnimationClip swordSwingStab;

    /// <summary>
    /// Picks key, heart or chest with equal chance: the int overload of Random.Range excludes its
    /// upper bound, so the roll is 0, 1 or 2. prefabCoin is never chosen here. The trailing null
    /// return only satisfies C#'s rule that every path returns a value.
    /// </summary>
    public GameObject GetRandomPrefab()
    {
        switch (Random.Range(0, 3))
        {
            case 0:
                return prefabKey;
            case 1:
                return prefabHeart;
            case 2:
                return prefabChest;
        }

        return null;
    }
}
