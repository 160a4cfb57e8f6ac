/*
 * Healing pickup that restores 1 health and can only be picked up while the player IsDamaged. Its
 * rotation is reset to upright both at Start and whenever it is enabled.
 */
using UnityEngine;

public class Heart : ItemBase
{
    private void Start()
    {
        gameObject.transform.rotation = Quaternion.identity;
    }

    protected override void OnPickup(Player _player)
    {
        _player.Stats.Heal(1);
    }

    public override bool ObtainPickupRequirement(Player _player)
    {
        return _player.Stats.IsDamaged;
    }

	protected override void OnEnabled()
	{
        transform.rotation = Quaternion.identity;
	}
}
