/*
 * On each combat-end room event, spawns a random prefab at this point with a 20% chance.
 */
using System;
using UnityEngine;

public class LootSpawnPoint : AppBase, IReactToRoom
{
    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {

    }

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        // The int Range(0,100) yields 0..99, so only values 0..19 spawn loot.
        if (_event == ERoomEvent.CombatEnd && UnityEngine.Random.Range(0,100) < 20)
        {
            Instantiate(Assets.GetRandomPrefab(), transform.position, Quaternion.identity);
        }
    }
}
