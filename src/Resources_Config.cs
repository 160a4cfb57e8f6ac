/*
 * Tunable values for player movement and combat, collision layers, minimap colours and Cinemachine
 * camera-shake presets, set in the inspector on a Game/Config asset.
 */
using Cinemachine;
using UnityEngine;

[CreateAssetMenu(fileName = "Config", menuName = "Game/Config")]
public class Resources_Config : ScriptableObject
{
    public float playerWalkSpeed;
    public float playerGravity;
    public float playerAcceleration;
    public float playerRollDistance;
    public float playerRollSpeed;
    public float playerInvulnerableTime;
    public float playerRotationSpeed;
    public IntVector2 playerDamage;
    public float playerAttackSpeed;
    public float playerSwordSize;
    public float playerCritChance;
    public float playerCritDamage;
    public float playerAttackDamageMultiplier;

    [Header("Layer Masks")]
    public LayerMask collisionMask;
    public LayerMask enemyMask;

    [Header("Colors")]
    public Color minimapCurrentColor;
    public Color minimapRevealedColor;
    public Color minimapHiddenColor;

    /// <summary>
    /// Serializable, so each shake preset shows as a nested group in the inspector; its amplitude
    /// and frequency gains pair with a Cinemachine noise profile.
    /// </summary>
    [System.Serializable]
    public class CameraShakeSettings
    {
        public float amplitudeGain;
        public float frequencyGain;
        public NoiseSettings noiseSettings;
    }

    /// <summary>
    /// Only these two fields have defaults; the others start at zero in a new asset until they are
    /// set.
    /// </summary>
    public float hitFlashTime = 6f;
    public float hitFlashIntensity = 14f;

    public CameraShakeSettings idleShake;
    public CameraShakeSettings hitShake;
    public CameraShakeSettings swingShake;
}
