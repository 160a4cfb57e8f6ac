/*
 * Debug hotkeys that act on the Player found on this object's root. Number keys spawn a damage
 * volume, enter nearby rooms, grant a random powerup, a key or coins, push or hurt the player, and
 * teleport to the boss room. Plus and minus change the time scale, and Backspace moves to the next
 * dungeon. At startup, Start initialises every room collider within 1 unit.
 */
using UnityEngine;

public class GameplayDebugTools : AppBase
{
	private Player player;

	private void Awake()
	{
		// Assumes the Player component sits on the root of this object's hierarchy.
		player = transform.root.GetComponent<Player>();
	}

	private void Update()
	{
		// Spawn a damage volume
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			DamageVolume damageVolume = Instantiate(Assets.prefabDamageVolume, transform.root.position, Quaternion.identity);
			damageVolume.Configure(999, 1f, 0.1f, 25.45f, "Enemy", gameObject);
		}

		// Trigger nearby rooms entered event
		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			Collider[] hitColliders = Physics.OverlapSphere(transform.position, 1f);

			for (int i = 0; i < hitColliders.Length; ++i)
			{
				if (hitColliders[i].gameObject.tag == "Room")
				{
					Room room = hitColliders[i].GetComponent<Room>();
					if (room == null) { continue; }
					// Init runs before OnPlayerEnter with a new time-seeded Random, so each press
					// may set the room up differently.
					room.Init(new System.Random());
					room.OnPlayerEnter(transform.root.GetComponent<Player>());
				}
			}
		}

		// Randomize Powerup
		if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			player.Inventory.AddPowerup(GetModule<Module_DataPowerups>().GetRandomData(new System.Random()));
		}

		// Add key
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			player.Inventory.AddKey(1);
		}

		// Add Coin
		if (Input.GetKey(KeyCode.Alpha5))
		{
			// Uses GetKey rather than GetKeyDown, so a coin is added on every frame the key is
			// held.
			player.Inventory.AddCoin(1);
		}

		// Push player
		if (Input.GetKeyDown(KeyCode.Alpha6))
		{
			player.Push(Vector3.forward);
		}

		// Move to boss door
		if (Input.GetKeyDown(KeyCode.Alpha8))
		{
			// Searches only the root objects of each loaded scene. The first Room-tagged root of
			// type Boss wins, and the return skips the remaining hotkeys for this frame.
			var count = UnityEngine.SceneManagement.SceneManager.sceneCount;

			//search the root of each scene
			for (int idx = 0; idx < count; ++idx)
			{
				var rootObjs = UnityEngine.SceneManagement.SceneManager.GetSceneAt(idx).GetRootGameObjects();

				foreach (var root in rootObjs)
				{
					if (root.CompareTag("Room") && root.GetComponent<Room>().roomType == RoomType.Boss)
					{
						player.transform.position = root.transform.position;
						return;
					}
				}
			}
		}

		// Hurt Player
		if (Input.GetKeyDown(KeyCode.Alpha9))
		{
			player.Stats.Damage(1, Vector3.zero, gameObject);
		}

		if (Input.GetKeyDown(KeyCode.Plus))
		{
			// Each press changes the time scale by 0.05, within the checks against 100 and 0.
			if (Time.timeScale < 100)
				Time.timeScale += 0.05f;
		}

		if (Input.GetKeyDown(KeyCode.Minus))
		{
			if (Time.timeScale > 0)
				Time.timeScale -= 0.05f;
		}

		if (Input.GetKeyDown(KeyCode.Backspace))
		{
			GetModule<Module_Dungeon>().NextDungeon();
		}
	}

	private void Start()
	{
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, 1f);

		for (int i = 0; i < hitColliders.Length; ++i)
		{
			if (hitColliders[i].gameObject.tag == "Room")
			{
				Room room = hitColliders[i].GetComponent<Room>();

				if (room != null)
				{
					room.Init(new System.Random());
				}
			}
		}
	}
}
