/*
 * An upgrade-book button bound to one Upgrade_Data asset. It shows the player's level against the
 * number of upgrade entries as "level/max" and forwards clicks as (button, data) to a listener the
 * menu registers. The Button and CanvasGroup are fetched on first access and cached.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button), typeof(CanvasGroup))]
public class UpgradeBook_UpgradeButton : AppBase
{
    public CanvasGroup CanvasGroup
    {
        get
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            return canvasGroup;
        }
    }

    public Button Button
    {
        get
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }

            return button;
        }
    }

    [SerializeField] private Upgrade_Data upgradeData = default;
    private Button button;
    [SerializeField] private TextMeshProUGUI textSkillLevel = default;
    [SerializeField] private Image icon = default;
    private CanvasGroup canvasGroup;

    #region Unity Callbacks

    /// <summary>
    /// In the editor, renames the object after the data asset, copies its sprite and previews the
    /// level text as 0/max.
    /// </summary>
    private void OnValidate()
    {
        if (upgradeData != null)
        {
            gameObject.name = $"Button_{upgradeData.name}";

            if (icon != null)
            {
                icon.sprite = upgradeData.sprite;
            }

            if (textSkillLevel != null)
            {
                SetSkillLevelText(0, upgradeData.upgrades.Length);
            }
        }
    }
    private void Awake()
    {
        UpdateInfo();
    }

    #endregion

    #region Internal Methods
    public void UpdateInfo()
    {
        Module_PlayerProgression moduleProgression = GetModule<Module_PlayerProgression>();
        UpgradeInfo upgradeInfo = moduleProgression.GetPlayerUpgradeInfo(upgradeData.GetIndex());

        // Max is the length of the upgrades array, so 5 entries and a stored level of 2 show
        // "2/5"; with no record the text shows 0.
        SetSkillLevelText(upgradeInfo != null ? upgradeInfo.level : 0, upgradeData.upgrades.Length);
    }

    private void SetSkillLevelText(int _level, int _maxLevel)
    {
        textSkillLevel.SetText(string.Format("{0}/{1}", _level, _maxLevel));
    }

    public void AddListener(System.Action<UpgradeBook_UpgradeButton, Upgrade_Data> dataActionEvent)
    {
        // Without data no listener is added, so clicking this button never reaches the menu.
        if (upgradeData == null)
        {
            Debug.LogFormat("Skill button {0} is missing update data", gameObject.name);
            return;
        }

        if (Button != null)
        {
            Button.onClick.AddListener(() => { dataActionEvent(this, upgradeData); });
        }
        else
        {
            Debug.LogFormat("Skill button {0} is missing a button component", gameObject.name);
        }
    }
    #endregion
}
