/*
 * A shop slot in a generated room. When room generation finishes, it spawns a random item from its
 * list using the room's random, hides the item, marks it purchasable and shows its price. Entering
 * the room reveals the item. A player touching the slot buys it if they have enough coins and meet
 * the item's pickup requirement. OnRoomLoaded must run before GenerationDone, because spawning
 * uses the random and room it stores.
 */
using UnityEngine;

using Sirenix.OdinInspector;

public class PurchaseItem : MonoBehaviour, IReactToRoom
{
    [SerializeField, InlineEditor(InlineEditorModes.LargePreview), AssetList(Path = ("Prefabs/Items/"))]
    private ItemBase[] spawnableItems;

    private ItemBase spawnedItem;

    private int price;

    private TextMesh textMesh;
    private SpriteRenderer spriteRenderer;

    private bool purchased = false;

    private System.Random rnd;
    private Room room;

    private void Awake()
    {
        textMesh = GetComponentInChildren<TextMesh>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            var player = other.GetComponent<Player>();
            if (player != null)
                OnLoot(player);
        }
    }

    public void OnLoot(Player _player)
    {
        // Coins are checked before the pickup requirement. A purchase happens once and then hides
        // the price text and sprite.
        if (!purchased && _player.Inventory.Coins >= price)
        {
            if (spawnedItem.ObtainPickupRequirement(_player))
            {
                purchased = true;
                _player.Inventory.RemoveCoin(price);

                spawnedItem.OnLoot(_player);

                textMesh.gameObject.SetActive(false);
                spriteRenderer.gameObject.SetActive(false);
            }
        }
    }

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        rnd = _rnd;
        room = _room;
    }

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        if (_event == ERoomEvent.Entered)
        {
            // Only items that are still lootable are shown, and they are made kinematic so physics
            // does not move them away from the slot.
            if (spawnedItem.Lootable)
            {
                spawnedItem.gameObject.SetActive(true);
                spawnedItem.RigidBody.isKinematic = true;
            }
        }
        if (_event == ERoomEvent.GenerationDone)
        {
            // Drawing from the room's random makes the chosen item depend on that random's seed
            // and draw order.
            spawnedItem = Instantiate(spawnableItems[rnd.Next(0, spawnableItems.Length)], transform.position, Quaternion.identity);
            spawnedItem.gameObject.SetActive(false);

            spawnedItem.SetPurchaseable(true);

            // An exact type check, so subclasses of Powerup do not receive the room data.
            if (spawnedItem.GetType() == typeof(Powerup))
            {
                ((Powerup)spawnedItem).OnRoomLoaded(room, rnd);
            }

            price = spawnedItem.Price;
            // Shows the price as plain integer text.
            textMesh.text = string.Format("{0}", price);
        }
    }
}
