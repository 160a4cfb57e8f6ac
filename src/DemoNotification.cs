using UnityEngine;

/// <summary>
/// HUD element that shows notification for the user on how long demo lasts.
/// </summary>
public class DemoNotification : AppBase
{
	public void Awake()
	{
		// A missing key reads as 0, so this shows once on floor 1 and never again while the flag
		// stays stored.
		if (GetModule<Module_Dungeon>().Floor == 1 && PlayerPrefs.GetInt("ShownDemoNotification") == 0)
		{
			gameObject.SetActive(true);
			PlayerPrefs.SetInt("ShownDemoNotification", 1);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
