/*
 * Runs the title screen. Awake sets a 60 fps target, keeps the screen awake, restores the mute
 * setting and starts the mobile ads SDK. StartGame plays the character's start animation and fades
 * an overlay in. It then loads build scene 1 for a returning player, or on the first run marks the
 * run done and builds a starter dungeon.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using GoogleMobileAds.Api;

public class StartMenu : AppBase
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private Animator characterAnimator = null;

    [SerializeField]
    private ScrollTexture scrollTexture;

    [SerializeField]
    private TMP_InputField inputField;

    private AsyncOperation preloadHub;

	private void Awake()
	{
        Application.targetFrameRate = 60;
        // -1 is Unity's SleepTimeout.NeverSleep.
        Screen.sleepTimeout = -1;

        UI_MuteSound.LoadApplySoundState();

        string appId = "YOUR_ADMOB_APP_ID";

        MobileAds.Initialize(appId);
    }

	public void StartGame()
    {
        characterAnimator.SetBool("StartGame", true);

        StartCoroutine(StartGameCoroutine());
    }

    private System.Collections.IEnumerator StartGameCoroutine()
    {
        image.enabled = true;
        Tweener tween = image.DOFade(1f, 1.5f);

        // Waits for the fade to finish, so the scene change happens behind a fully opaque overlay.
        yield return new WaitUntil(() => !tween.IsPlaying());

        Module_PlayerProgression moduleProgression = GetModule<Module_PlayerProgression>();

        if (moduleProgression.HadFirstRun())
		{
            SceneManager.LoadSceneAsync(1);
        }
		else
		{
            // The flag is saved before loading, so quitting during the first dungeon still counts
            // as having had it.
            moduleProgression.ToggleFirstRunDone();

            GetModule<Module_Dungeon>().LoadDungeon(new Module_Dungeon.DungeonConfiguration(0, 0, 1, 1, string.Empty), true);
        }
    }
}
