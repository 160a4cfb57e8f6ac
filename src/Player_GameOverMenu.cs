/*
 * Game-over menu actions and the automatic exit after death. Every path records the run's results
 * and leaves the dungeon through the dungeon module.
 */
using UnityEngine;
using System.Collections;

public class Player_GameOverMenu : AppBase, IDamageable
{
    public void Restart()
    {
        // Time scale is set back to 1 before leaving.
        Time.timeScale = 1f;
        GetModule <Module_Dungeon>().RestartDungeon();
    }

    public void LoadHub()
    {
        Time.timeScale = 1f;
        ExitDungeon();
    }

    public void OnDamaged(DamageInfo _damageInfo) { }

    public void OnDeath()
    {
        // Started on the module manager, so the delayed exit keeps running even if this object is
        // disabled or destroyed.
        ModuleManager.instance.StartCoroutine (ExitDungeonCoroutine());
    }

    private IEnumerator ExitDungeonCoroutine()
    {
        // Waits 2 s, shows the screen fade, waits 3 s more and then exits, 5 s after death in
        // total.
        yield return new WaitForSeconds (2f);
        ScreenFadeManager.Instance.Display (1f);

        yield return new WaitForSeconds (3f);
        ExitDungeon();
    }

    private void ExitDungeon()
    {
        Module_Dungeon.DungeonHistoryInfo dungeonHistoryInfo;

        Module_PlayerProgression progressionModule = GetModule <Module_PlayerProgression> ();
        // The history record takes the run values from progression and the current floor and seed
        // from the dungeon module.
        dungeonHistoryInfo.expRetrieved = progressionModule.RunExp;
        dungeonHistoryInfo.goldRetrieved = progressionModule.RunGold;
        dungeonHistoryInfo.time = progressionModule.GetRunMinutes();

        Module_Dungeon dungeonModule = GetModule <Module_Dungeon>();
        dungeonHistoryInfo.floor = dungeonModule.Floor;
        dungeonHistoryInfo.seed = dungeonModule.Seed;

        Module_Sound soundModule = GetModule <Module_Sound>();
        soundModule.StopMusic();

        dungeonModule.ExitDungeon(dungeonHistoryInfo);
    }
}
