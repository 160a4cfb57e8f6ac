/*
 * Drives the upgrade book panel. Each child upgrade button reports its data through
 * OnDisplayUpgrade, which highlights that button, shows the title, description and level stats,
 * and sets up the purchase button with the next level's cost. OnPurchase raises the selected
 * upgrade's level, creating its record if absent, deducts experience or gold, applies the effect
 * of the level just reached to the player and refreshes the display. Interacting opens the panel
 * and freezes the player; leaving interaction range closes it and restores control.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBook_Menu : AppBase, IInteractable
{
    [SerializeField] private TextMeshProUGUI upgradeTitle = default;
    [SerializeField] private TextMeshProUGUI upgradeDescription = default;
    [SerializeField] private TextMeshProUGUI upgradeStatistics = default;

    [SerializeField] private TextMeshProUGUI purchaseButtonTextAmount = default;
    [SerializeField] private TextMeshProUGUI purchaseButtonText = default;
    [SerializeField] private Button purchaseButton = default;
    private CanvasGroup purchaseButtonCanvasGroup = default;
    [SerializeField] private Image purchaseButtonSprite = default;

    private Upgrade_Data currentUpgradeData;
    [SerializeField] private UpgradeBook_UpgradeButton currentUpgradeButton = default;
    private UpgradeBook_UpgradeButton[] upgradeButtons;
    private int currentUpgradeCost;

    private Module_PlayerProgression moduleProgression;

    [SerializeField] private AudioClip upgradeSound = default;
    #region Unity Callbacks

    private void Awake()
    {
        moduleProgression = GetModule<Module_PlayerProgression>();
        // Passing true also collects buttons on inactive children.
        upgradeButtons = GetComponentsInChildren<UpgradeBook_UpgradeButton>(true);

        for (int i = 0; i < upgradeButtons.Length; i++)
        {
            upgradeButtons[i].AddListener(OnDisplayUpgrade);
        }

        if (purchaseButton != null)
        {
            // The canvas group is read from the purchase button itself and is used to fade it when
            // the upgrade is unaffordable.
            purchaseButtonCanvasGroup = purchaseButton.GetComponent<CanvasGroup>();
            purchaseButton.onClick.AddListener(OnPurchase);
        }
    }
    private void OnEnable()
    {
        if (currentUpgradeButton != null)
        {
            // Invoking the click runs OnDisplayUpgrade through the listener added in Awake, so the
            // panel reopens on the remembered upgrade with fresh progression values.
            currentUpgradeButton.Button.onClick.Invoke();
        }
    }
    #endregion

    #region Internal Methods
    private void OnPurchase()
    {
        // With no upgrade displayed yet, there is nothing to buy.
        if (currentUpgradeData == null)
            return;

        var progressionModule = GetModule<Module_PlayerProgression>();
        // The amount deducted below is currentUpgradeCost, cached by the last OnDisplayUpgrade and
        // not recalculated here.
        var upgradeInfo = progressionModule.GetPlayerUpgradeInfo(currentUpgradeData.GetIndex());
        if (upgradeInfo != null)
        {
            upgradeInfo.level++;
        }
        else
        {
            // When no record exists, OnDisplayUpgrade treats the level as 0; a new record is
            // created, incremented and registered with the progression module.
            upgradeInfo = new UpgradeInfo();
            upgradeInfo.level++;
            upgradeInfo.index = currentUpgradeData.GetIndex();
            progressionModule.AddUpgrade(upgradeInfo);
        }

        switch (currentUpgradeData.costType)
        {
            case Upgrade_Data.CostType.Exp:
                progressionModule.RemoveExp(currentUpgradeCost);
                break;

            case Upgrade_Data.CostType.Gold:
                progressionModule.RemoveGold(currentUpgradeCost);
                break;
        }
        GetModule<Module_Sound>().PlayPlayerSound(Assets.sound_uiButton);

        // Effects are indexed by the level just reached minus one: reaching level 1 applies
        // upgrades[0].
        if (currentUpgradeData.upgrades[upgradeInfo.level - 1].upgradeEffect != null)
        {
            currentUpgradeData.upgrades[upgradeInfo.level - 1].upgradeEffect.ApplyEffect(GetModule<Module_PlayerContext>().GetPlayer().gameObject);
        }

        currentUpgradeButton.UpdateInfo();
        // Redisplaying updates the stats, cost and affordability for the next level, or hides the
        // purchase button at the maximum level.
        OnDisplayUpgrade(currentUpgradeButton, currentUpgradeData);
    }

    public void OnInteract()
    {
        gameObject.SetActive(true);
        GetModule<Module_PlayerContext>().GetPlayer().SetControllable(false);
    }

    public void OnInteractRange(bool _interactable)
    {
        if (!_interactable)
        {
            gameObject.SetActive(false);
            GetModule<Module_PlayerContext>().GetPlayer().SetControllable(true);
        }
    }

    private void OnDisplayUpgrade(UpgradeBook_UpgradeButton _button, Upgrade_Data _data)
    {
        // Only the chosen button keeps full alpha; every other button dims to 0.5.
        for (int i = 0; i < upgradeButtons.Length; i++)
        {
            if (upgradeButtons[i] != _button)
            {
                upgradeButtons[i].CanvasGroup.alpha = 0.5f;
            }
            else
            {
                upgradeButtons[i].CanvasGroup.alpha = 1f;
            }
        }

        UpgradeInfo upgradeInfo = moduleProgression.GetPlayerUpgradeInfo(_data.GetIndex());

        currentUpgradeData = _data;
        currentUpgradeButton = _button;

        // A missing progression record counts as level 0.
        int level = upgradeInfo != null ? upgradeInfo.level : 0;

        if (upgradeTitle != null)
        {
            upgradeTitle.SetText(_data.upgradeTitle);
        }

        if (upgradeDescription != null)
        {
            upgradeDescription.SetText(_data.upgradeDescription);
        }

        switch (_data.upgradeType)
        {
            case Upgrade_Data.UpgradeType.Value:
                StringBuilder statisticsText = new StringBuilder();
                // Shows the stacked value for the current level and, if another level exists, for
                // the next one; level 2 of max 5 shows the values for 2 and 3 and "Level: 2/5".
                statisticsText.Append($"Current: {_data.GetStackedValue(level)}{_data.upgradePrefix} \n");

                if (_data.GetMaxLevel() >= level + 1)
                {
                    statisticsText.Append($"Upgrade: {_data.GetStackedValue(level + 1)}{_data.upgradePrefix} \n");
                }

                statisticsText.Append($"Level: {level}/{_data.GetMaxLevel()}");

                upgradeStatistics.SetText(statisticsText);
                break;
            case Upgrade_Data.UpgradeType.Unlock:
                upgradeStatistics.SetText(string.Empty);
                break;
        }

        // A next level exists while max >= level + 1; at level == max the purchase button is
        // hidden.
        if (_data.GetMaxLevel() >= level + 1)
        {
            // The cost is looked up with the current level and cached for OnPurchase.
            currentUpgradeCost = _data.GetUpgradeCost(level);

            if (purchaseButtonTextAmount != null)
            {
                purchaseButtonTextAmount.text = currentUpgradeCost.ToString();
            }

            if (purchaseButton != null)
            {
                purchaseButton.gameObject.SetActive(true);
                bool affortable = false;
                switch (_data.upgradeType)
                {
                    case Upgrade_Data.UpgradeType.Value:
                        purchaseButtonText.SetText("Upgrade:");
                        break;
                    case Upgrade_Data.UpgradeType.Unlock:
                        purchaseButtonText.SetText("Unlock:");
                        break;
                }
                switch (_data.costType)
                {
                    case Upgrade_Data.CostType.Exp:
                        affortable = GetModule<Module_PlayerProgression>().GetExp() >= _data.GetUpgradeCost(level);
                        purchaseButtonSprite.sprite = Assets.expSprite;
                        break;
                    case Upgrade_Data.CostType.Gold:
                        affortable = GetModule<Module_PlayerProgression>().GetGold() >= _data.GetUpgradeCost(level);
                        purchaseButtonSprite.sprite = Assets.goldSprite;
                        break;
                }

                // An unaffordable purchase is made non-interactable and faded to 0.35 alpha, so
                // the balance check happens here and not in OnPurchase.
                purchaseButton.interactable = affortable;
                purchaseButtonCanvasGroup.alpha = affortable ? 1 : 0.35f;
            }
        }
        else
        {
            purchaseButton.gameObject.SetActive(false);
        }
    }

    #endregion
}
