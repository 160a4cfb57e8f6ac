/*
 * Changes the background music when room events arrive. Entering a room plays idle music for
 * empty, start and battle rooms, and treasure music for treasure, secret and shop rooms. Starting
 * combat plays the battle, gauntlet or boss track, chosen by room type. Ending combat goes back to
 * idle music. Other events and room types leave the current track playing.
 */
using UnityEngine;

public class DungeonMusic : AppBase, IReactToRoom
{
	[SerializeField]
	private AudioClip idleMusic;
	[SerializeField]
	private AudioClip gauntletMusic;
	[SerializeField]
	private AudioClip battleMusic;
	[SerializeField]
	private AudioClip bossMusic;
	[SerializeField]
	private AudioClip treasureMusic;

	private Module_Sound moduleSound;

	private void Start()
	{
		// OnRoomEvent uses this cached module, so it relies on Start having run first.
		moduleSound = GetModule<Module_Sound>();
	}

	/// <summary>
	/// Left empty: music reacts only to room events, not to room loading.
	/// </summary>
	public void OnRoomLoaded(Room _room, System.Random _rnd)
	{
	}

	public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
	{
		switch(_event)
		{
			case ERoomEvent.Entered:
				switch(_type)
				{
					case RoomType.Empty:
						moduleSound.PlayMusic(idleMusic);
						break;

					case RoomType.Start:
						moduleSound.PlayMusic(idleMusic);
						break;

					case RoomType.Treasure:
						moduleSound.PlayMusic(treasureMusic);
						break;

					case RoomType.Battle:
						moduleSound.PlayMusic(idleMusic);
						break;

					case RoomType.Secret:
						moduleSound.PlayMusic(treasureMusic);
						break;

					case RoomType.Shop:
						moduleSound.PlayMusic(treasureMusic);
						break;
				}
				break;

			case ERoomEvent.Exited:
				break;

			case ERoomEvent.CombatStart:
				switch(_type)
				{
					case RoomType.Battle:
						moduleSound.PlayMusic(battleMusic);
						break;

					case RoomType.Gauntlet:
						moduleSound.PlayMusic(gauntletMusic);
						break;

					case RoomType.Boss:
						moduleSound.PlayMusic(bossMusic);
						break;
				}
				break;

			case ERoomEvent.CombatEnd:
				moduleSound.PlayMusic(idleMusic);
				break;

			case ERoomEvent.GenerationDone:
				break;
		}
	}
}
