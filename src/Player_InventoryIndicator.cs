/*
 * Updates HUD counters for keys, coins and experience, adds an icon for each powerup, and shows a
 * fading banner for new powerups and equipped weapons. Only one banner runs at a time: a new one
 * stops the running coroutine and completes its fade tween before starting. Null counter fields
 * are skipped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class Player_InventoryIndicator : AppBase, IPlayerInventory, IPlayerWeaponSwap
{
    [SerializeField]
    private Text coinIndicator;
    [SerializeField]
    private Text keyIndicator;
    [SerializeField]
    private Text expIndicator;

    [SerializeField]
    private Image powerupImageTemplate;
    [SerializeField]
    private Text powerupText;
    private Coroutine displayCoroutine;
    private Tween displayTween;

    public void OnKeyCountChange(int _keyCount, int _amount)
    {
        if(keyIndicator != null)
        {
            keyIndicator.text = _keyCount.ToString();
        }
    }
    
    public void OnCoinCountChange(int _coinCount, int _amount)
    {
        if(coinIndicator != null)
        {
            coinIndicator.text = _coinCount.ToString();
        }
    }

    public void OnExpCountChange(int _expCount, int _amount)
    {
        if (expIndicator != null)
        {
            expIndicator.text = _expCount.ToString();
        }
    }

    /// <summary>
    /// Icons are clones of the template under the same parent; _fromSave skips the banner, so
    /// restoring saved powerups adds icons silently.
    /// </summary>
    public void OnRetrievePowerup(Powerup_Data _data, bool _fromSave)
    {
        // Create a new powerup image.
        Image powerupImage = Instantiate(powerupImageTemplate, powerupImageTemplate.transform.parent);
        powerupImage.sprite = _data.sprite;
        powerupImage.gameObject.SetActive(true);

        if (!_fromSave)
        {
            // Display
            if (displayCoroutine != null)
            {
                StopCoroutine(displayCoroutine);
                if (displayTween.IsPlaying())
                {
                    // Completing the tween jumps the text alpha to its end value before the new
                    // banner resets it to 0.
                    displayTween.Complete();
                }
            }
            displayCoroutine = StartCoroutine(DisplayPowerupText(_data.powerupText));
        }
    }

    /// <summary>
    /// Fades in over 1 s from zero alpha with a scale shake, holds 1.5 s, then fades out over 1 s
    /// and hides the text, about 3.5 s in total, all in scaled time.
    /// </summary>
    private IEnumerator DisplayPowerupText(string _text)
    {
        powerupText.text = _text;
        powerupText.gameObject.SetActive(true);
        powerupText.color = new Color(1f, 1f, 1f, 0f);
        displayTween = powerupText.DOFade(1, 1f);

        powerupText.transform.DOShakeScale(0.5f, 0.25f);

        yield return new WaitUntil(() => displayTween.IsPlaying() == false);
        yield return new WaitForSeconds(1.5f);

        displayTween = powerupText.DOFade(0f, 1f);

        yield return new WaitUntil(() => displayTween.IsPlaying() == false);
        powerupText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the weapon's Name through the same interrupt-and-restart path as a powerup banner.
    /// </summary>
    public void OnEquipWeapon(Weapon_Data _weaponData)
    {
        if (displayCoroutine != null)
        {
            StopCoroutine(displayCoroutine);
            if (displayTween.IsPlaying())
            {
                displayTween.Complete();
            }
        }
        displayCoroutine = StartCoroutine(DisplayPowerupText(_weaponData.Name));
    }
}
