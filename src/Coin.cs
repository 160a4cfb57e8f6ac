/*
 * Pickup that is thrown upward when enabled, can always be collected, and adds one coin to the
 * player's inventory.
 */
using UnityEngine;
public class Coin : ItemBase
{
    protected override void OnEnabled()
    {
        // Integer Random.Range excludes its maximum, so the upward push is always 3, plus a random
        // offset of length at most 1.
        RigidBody.AddForce(transform.up * Random.Range(3, 4) + Random.insideUnitSphere, ForceMode.Impulse);
        transform.rotation = Quaternion.identity;
    }

    protected override void OnPickup(Player _player)
    {
        _player.Inventory.AddCoin(1);
    }

	public override bool ObtainPickupRequirement(Player _player)
	{
		return true;
	}
}
