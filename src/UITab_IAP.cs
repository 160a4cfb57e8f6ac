using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The store tab offering the no-ads purchase; hidden once the purchase is owned.
/// </summary>
public class UITab_IAP : MonoBehaviour
{
    private void Start()
    {
        if (ObscuredPrefs.GetBool("IAPnoads"))
        {
            HideTab();
        }
    }

    public void HideTab()
    {
        gameObject.SetActive(false);
    }
}
