/*
 * Runs an interactive skin browser. Interacting fades the screen, freezes the player, moves it to
 * a display spot and switches on a dedicated camera, light and canvas. The arrow buttons step
 * through the skin list by array position, load each skin onto the player and update the name,
 * cost, counter and select/purchase button. currentSkinIndex is the array position of the equipped
 * skin and displayedSkinIndex is the one being previewed; closing resets the preview to the
 * equipped skin. The selection button either buys a locked skin with gold or equips an unlocked
 * one and closes the menu.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterCustomizer : AppBase, IInteractable
{
    /// <summary>
    /// The player is fetched from the player-context module on first access and cached after that.
    /// </summary>
    public Player PlayerReference
    {
        get
        {
            if (playerReference == null)
            {
                playerReference = GetModule<Module_PlayerContext>().GetPlayer();
            }

            return playerReference;
        }
    }

    [SerializeField] private GameObject cameraObject = default;
    [SerializeField] private GameObject spotLight = default;
    [SerializeField] private Transform playerTransform = default;
    [SerializeField] private GameObject canvas = default;
    [SerializeField] private Button buttonExit = default;
    [SerializeField] private GameObject playerCanvas = default;

    private Module_DataPlayerSkins moduleSkins;
    private Module_PlayerProgression moduleProgression;
    [SerializeField] private TextMeshProUGUI skinCountText = default;
    [SerializeField] private TextMeshProUGUI skinNameText = default;
    [SerializeField] private Button buttonLeft = default;
    [SerializeField] private Button buttonRight = default;
    [SerializeField] private Cinemachine.CinemachineVirtualCamera cinemachineCamera = default;


    [SerializeField] private Button selectionButton = default;
    [SerializeField] private CanvasGroup selectionButtonCanvasGroup = default;
    [SerializeField] private GameObject selectionButtonPurchaseVisualization = default;
    [SerializeField] private GameObject selectionButtonSelectVisualisation = default;

    [SerializeField] private GameObject removeAdsMessage = default;
    [SerializeField] private TextMeshProUGUI characterCostText = default;

    private int currentSkinIndex = 0;
    private int displayedSkinIndex = 0;
    private int totalSkinCount = 0;

    private Player playerReference;

    private void Awake()
    {
        buttonExit.onClick.AddListener(() => { StartCoroutine(ToggleMenuCoroutine(false)); });
        buttonLeft.onClick.AddListener(() => { SwitchDisplayedSkin(-1); });
        buttonRight.onClick.AddListener(() => { SwitchDisplayedSkin(1); });
        selectionButton.onClick.AddListener(() => { OnPressSelectionButton(); });

        moduleSkins = GetModule<Module_DataPlayerSkins>();
        moduleProgression = GetModule<Module_PlayerProgression>();
        totalSkinCount = moduleSkins.GetLength();

        // Turns the saved skin index, a data index from GetIndex, into an array position; if no
        // skin matches, both positions stay 0.
        for (int i = 0; i < totalSkinCount; i++)
        {
            int skinIndex = moduleSkins.GetDataByArrayIndex(i).GetIndex();

            if (skinIndex == moduleProgression.GetCurrentSkinIndex())
            {
                displayedSkinIndex = i;
                currentSkinIndex = i;
            }
        }

        UpdateSkinUI();
    }

    private void UpdateSkinUI()
    {
        // The counter is 1-based: array position 0 of 5 skins shows "( 1 / 5 )".
        skinCountText.SetText($"( {displayedSkinIndex + 1} / {totalSkinCount} )");
        // The arrows hide at either end, so clicking cannot step the preview outside 0..count-1.
        buttonLeft.gameObject.SetActive(displayedSkinIndex - 1 >= 0);
        buttonRight.gameObject.SetActive(displayedSkinIndex + 1 < totalSkinCount);
    }
    private void SwitchDisplayedSkin(int _direction)
    {
        bool requiredNoAds = true;
        // A direction of 0 only refreshes the current preview; this is used after opening, closing
        // and buying.
        displayedSkinIndex += _direction;
        PlayerSkin_Data data = moduleSkins.GetDataByArrayIndex(displayedSkinIndex);
        skinNameText.SetText(data.skinName);

        PlayerReference.CharacterVisualizer.LoadSkin(data);
        characterCostText.SetText(data.skinCost.ToString());

        if (selectionButton != null)
        {
            bool unlocked = moduleProgression.IsSkinUnlocked(data.GetIndex());
            bool current = data.GetIndex() == moduleProgression.GetCurrentSkinIndex();
            // Buying needs enough gold and the "IAPnoads" pref set to true; if either fails, a
            // locked skin's button is shown at half alpha.
            bool affortable = moduleProgression.GetGold() >= data.skinCost && ObscuredPrefs.GetBool("IAPnoads") == requiredNoAds;

            // The remove-ads message shows whenever that pref is false.
            removeAdsMessage.gameObject.SetActive(!ObscuredPrefs.GetBool("IAPnoads"));
            // The button is hidden for the skin that is already equipped.
            selectionButton.gameObject.SetActive(!current);
            selectionButtonPurchaseVisualization.gameObject.SetActive(!unlocked);
            selectionButtonSelectVisualisation.gameObject.SetActive(unlocked);
            if (!unlocked)
            {
                selectionButtonCanvasGroup.alpha = affortable ? 1f : 0.5f;
            }
            else
            {
                selectionButtonCanvasGroup.alpha = 1f;
            }
        }
        UpdateSkinUI();
    }
    private void OnToggleMenu(bool _toggle)
    {
        PlayerReference.PlayerLight.enabled = !_toggle;

        // The player is moved to the display transform on both opening and closing.
        PlayerReference.transform.position = playerTransform.position;
        PlayerReference.transform.rotation = playerTransform.rotation;

        cameraObject.SetActive(_toggle);
        spotLight.SetActive(_toggle);
        canvas.SetActive(_toggle);
        playerCanvas.SetActive(!_toggle);

        // The follow offset height is 1 while the menu is open and 1.2 when it is closed; x and z
        // stay fixed.
        cinemachineCamera.GetCinemachineComponent<Cinemachine.CinemachineTransposer>().m_FollowOffset.Set(2.08f, _toggle ? 1f : 1.2f, 3.41f);

        if (!_toggle)
        {
            // Closing drops any preview that was not bought or equipped and reloads the equipped
            // skin.
            displayedSkinIndex = currentSkinIndex;
            SwitchDisplayedSkin(0);
        }
        else
        {
            SwitchDisplayedSkin(0);
        }
    }

    public void OnInteract()
    {
        StartCoroutine(ToggleMenuCoroutine(true));
    }
    /// <summary>
    /// Fades in over 0.2 s, waits 0.35 s so the scene switch happens behind the fade, then fades
    /// out. On opening, control is removed before the wait; on closing, it is returned only after
    /// the wait, so the player cannot move during the fade either way.
    /// </summary>
    private IEnumerator ToggleMenuCoroutine(bool _state)
    {
        if (_state)
        {
            PlayerReference.SetControllable(false);
        }

        ScreenFadeManager.Instance.Display(0.2f);

        yield return new WaitForSeconds(0.35f);

        if (!_state)
        {
            PlayerReference.SetControllable(true);
        }

        OnToggleMenu(_state);

        ScreenFadeManager.Instance.Fade(0.2f);
    }
    public void OnInteractRange(bool _interacting)
    {

    }
    public void OnPressSelectionButton()
    {
        PlayerSkin_Data data = moduleSkins.GetDataByArrayIndex(displayedSkinIndex);
        // An active purchase visual marks a locked skin. The button stays clickable at half alpha,
        // so gold and the pref are checked again here, and nothing happens if they fail.
        if (selectionButtonPurchaseVisualization.gameObject.activeSelf)
        {
            if (moduleProgression.GetGold() >= data.skinCost && ObscuredPrefs.GetBool("IAPnoads") == true)
            {
                moduleProgression.RemoveGold(data.skinCost);
                moduleProgression.UnlockSkin(data.GetIndex());
                moduleProgression.SetSkin(data.GetIndex());
                // Buying also equips the skin; the refresh then hides the selection button, since
                // this skin is now current.
                currentSkinIndex = displayedSkinIndex;
                SwitchDisplayedSkin(0);
                GetModule<Module_Sound>().PlayPlayerSound(Assets.sound_uiButton);
            }
        }
        else
        {
            // Equipping an owned skin closes the menu directly, without the fade coroutine, and
            // returns control to the player.
            currentSkinIndex = displayedSkinIndex;
            GetModule<Module_PlayerProgression>().SetSkin(data.GetIndex());
            OnToggleMenu(false);
            GetModule<Module_PlayerContext>().GetPlayer().SetControllable(true);
            GetModule<Module_Sound>().PlayPlayerSound(Assets.sound_uiButton);
        }
    }
}
