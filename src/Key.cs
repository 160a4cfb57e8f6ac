/*
 * Pickup that can always be collected, adds one key to the inventory and is reset upright when
 * enabled.
 */
using UnityEngine;

public class Key : ItemBase
{
    protected override void OnPickup(Player _player)
    {
        _player.Inventory.AddKey(1);
    }

	public override bool ObtainPickupRequirement(Player _player)
	{
		return true;
	}

	protected override void OnEnabled()
	{
		transform.rotation = Quaternion.identity;
	}
}
