using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pickup holding one powerup, chosen with the room's random when the room loads; looting it adds
/// the powerup to the player's inventory, which applies its effects.
/// </summary>
public class Powerup : ItemBase
{
    [SerializeField, Tooltip("Chosen on room load; a value set here is kept until then.")]
    private Powerup_Data data;
    [SerializeField, Tooltip("Shows the chosen powerup's sprite.")]
    private SpriteRenderer iconRenderer;

    public Powerup_Data Data => data;

    /// <summary>
    /// Picks the powerup with the room's random: one shown in generated levels, and not a
    /// non-stacking one the player already has.
    /// </summary>
    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        Module_DataPowerups dataPowerups = GetModule<Module_DataPowerups>();
        Module_PlayerProgression progression = GetModule<Module_PlayerProgression>();

        List<Powerup_Data> candidates = new List<Powerup_Data>();
        for (int i = 0; i < dataPowerups.GetLength(); i++)
        {
            Powerup_Data candidate = dataPowerups.GetDataByArrayIndex(i);
            if (candidate == null || !candidate.showInGenerationLevel)
            {
                continue;
            }

            if (!candidate.canStack && progression != null && progression.HasPowerup(candidate.GetIndex()))
            {
                continue;
            }

            candidates.Add(candidate);
        }

        if (candidates.Count == 0)
        {
            Debug.LogFormat("Powerup {0} found no powerup to offer", gameObject.name);
            data = null;
        }
        else
        {
            data = candidates[_rnd.Next(0, candidates.Count)];
        }

        UpdateIcon();
    }

    private void UpdateIcon()
    {
        if (iconRenderer != null)
        {
            iconRenderer.sprite = data != null ? data.sprite : null;
        }
    }

    protected override void OnEnabled()
    {
        transform.rotation = Quaternion.identity;
        UpdateIcon();
    }

    protected override void OnPickup(Player _player)
    {
        _player.Inventory.AddPowerup(data);
    }

    public override bool ObtainPickupRequirement(Player _player)
    {
        return data != null;
    }
}
