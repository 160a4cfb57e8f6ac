/*
 * Asset describing one powerup: its icon, text and the effect assets it applies, plus flags for
 * generation, one-time application and stacking.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "PowerupData", menuName = "Game/PowerupData")]
public class Powerup_Data : DataContainer<Powerup_Data>
{
    [InlineEditor(InlineEditorModes.LargePreview, DrawHeader = false, DrawGUI = false)]
    public Sprite sprite;

    public string powerupText;

    public EntityEffect[] powerupEffects;

    public bool showInGenerationLevel = true;

    [Tooltip("Does this effect get reloaded after going to another dungeon?")]
    public bool applyEffectOnce = false;

    public bool canStack = true;
}
