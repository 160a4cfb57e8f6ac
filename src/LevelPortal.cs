/*
 * Teleports the player who touches this portal after the room's combat has ended: the portal hides
 * when its room loads and reappears on CombatEnd. Touching it fades the screen, and 0.4 seconds
 * later a hub portal loads a dungeon from a fixed configuration while any other portal advances to
 * the next dungeon.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelPortal : AppBase
, IReactToRoom
{
    [SerializeField] private bool isHubPortal;
    [SerializeField] private AudioClip fallSound;
    /// <summary>
    /// Never reset, so this portal instance starts the teleport at most once.
    /// </summary>
    private Coroutine teleport;
    public void OnTeleport(Player _player)
    {
        // One teleport per portal, however often the player touches it during the fade.
        if (teleport == null)
            teleport = StartCoroutine(TeleportCoroutine());
    }

    private IEnumerator TeleportCoroutine()
    {
        ScreenFadeManager.Instance.Display(.35f);

        yield return new WaitForSeconds(.4f);

        if (isHubPortal)
        {
            GetModule<Module_Dungeon>().LoadDungeon(new Module_Dungeon.DungeonConfiguration(0, 0, 1, 1, string.Empty), true);
        }
        else
        {
            GetModule<Module_Dungeon>().NextDungeon();
        }
        
    }

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {           
        gameObject.SetActive(false); 
    }

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        if (_event == ERoomEvent.CombatEnd)
        {
            gameObject.SetActive(true);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (isHubPortal && fallSound != null)
            {
                GetModule<Module_Sound>().PlayEnvSound(fallSound);
            }
            OnTeleport(other.GetComponent<Player>());
        }
    }
}
