using UnityEngine;

/// <summary>
/// Mute button: switches all sound off or on and keeps the choice in PlayerPrefs.
/// </summary>
public class UI_MuteSound : MonoBehaviour
{
    private const string muteKey = "Masked_SoundMuted";

    /// <summary>
    /// Applies the saved mute state (unmuted when nothing is saved).
    /// </summary>
    public static void LoadApplySoundState()
    {
        ApplySoundState(PlayerPrefs.GetInt(muteKey) == 1);
    }

    private static void ApplySoundState(bool _muted)
    {
        AudioListener.volume = _muted ? 0f : 1f;
    }

    /// <summary>
    /// For the button: flips the mute state, applies and saves it.
    /// </summary>
    public void ToggleSound()
    {
        bool muted = PlayerPrefs.GetInt(muteKey) != 1;
        PlayerPrefs.SetInt(muteKey, muted ? 1 : 0);
        ApplySoundState(muted);
    }
}
