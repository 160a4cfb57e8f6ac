/*
 * Shows the gold and exp gained in the last dungeon when the hub loads. Start fills both texts
 * from Module_Dungeon's history and hides them. DisplayScreen then grows the panel from zero
 * height, fades and shakes in gold and then exp, waits, fades the whole canvas out and deactivates
 * the panel.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_HubRewardScreen : AppBase
{
    [SerializeField]
    private RectTransform rewardScreen;

    private Module_PlayerProgression progressionModule;

    [SerializeField]
    private TextMeshProUGUI goldText;

    [SerializeField]
    private CanvasGroup goldCanvasGroup;

    [SerializeField]
    private TextMeshProUGUI expText;

    [SerializeField]
    private CanvasGroup expCanvasGroup;

    private CanvasGroup canvasGroup;

    private void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        progressionModule = GetModule<Module_PlayerProgression>();

        goldText.SetText(string.Format("+{0}", GetModule<Module_Dungeon>().GetDungeonHistoryInfo().goldRetrieved));
        expText.SetText(string.Format("+{0}", GetModule<Module_Dungeon>().GetDungeonHistoryInfo().expRetrieved));

        goldCanvasGroup.alpha = 0f;
        expCanvasGroup.alpha = 0f;

        // The animation runs only when both the progression module and the panel exist.
        if (progressionModule != null && rewardScreen != null)
        {
            StartCoroutine(DisplayScreen());
        }
    }

    

    private IEnumerator DisplayScreen()
    {
        // Only gold decides: with 0 gold the panel stays hidden, even if exp was gained.
        bool toggle = GetModule<Module_Dungeon>().GetDungeonHistoryInfo().goldRetrieved == 0 ? false : true;
        rewardScreen.gameObject.SetActive(toggle);

        if (!toggle)
            yield break;

        float sizeDeltaY = rewardScreen.sizeDelta.y;
        rewardScreen.sizeDelta = new Vector2(rewardScreen.sizeDelta.x, 0f);

        // The 0.45 s wait lets this 0.5 s grow nearly finish before the gold line appears.
        rewardScreen.DOSizeDelta(new Vector2(rewardScreen.sizeDelta.x, sizeDeltaY), 0.5f);

        yield return new WaitForSeconds(0.45f);

        goldCanvasGroup.DOFade(1f, 1f);
        goldCanvasGroup.transform.DOShakeScale(0.2f, 1f, 10, 90);

        yield return new WaitForSeconds(0.3f);

        expCanvasGroup.DOFade(1f, 1f);
        expCanvasGroup.transform.DOShakeScale(0.2f, 1f, 10, 90);

        yield return new WaitForSeconds(3f);

        // The canvas group stays at alpha 0 afterwards; only the panel is deactivated.
        canvasGroup.DOFade(0f, 1f);

        yield return new WaitForSeconds(1f);

        rewardScreen.gameObject.SetActive(false);
    }
}
