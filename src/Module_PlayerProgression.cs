/*
 * Tracks the player's saved progression (gold, exp, upgrades, chosen and unlocked skins, and a
 * first-run flag) as JSON in PlayerPrefs. It also keeps unsaved per-run totals: gold, exp, keys,
 * powerup ids, weapon and elapsed time. Inventory callbacks add to both the saved and run totals,
 * save, and refresh registered Text labels. Scene changes into or out of Hub2 reset the run
 * totals. Initialization must run before other calls, because most members read the data object it
 * creates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using Cinemachine;

[CreateAssetMenu(fileName = "Module PlayerProgression", menuName = "Masked/Modules/PlayerProgression")]
public class Module_PlayerProgression : AppModule, IPlayerInventory, IPlayerWeaponSwap
{
    /// <summary>
    /// Serialized whole by JsonUtility under the PlayerProgression key in PlayerPrefs.
    /// </summary>
    [System.Serializable]
    private class ProgressionData
    {
        public int gold = 0;
        public int exp = 0;
        public List<UpgradeInfo> upgrades = new List<UpgradeInfo>();
        public int skinIndex = 0;
        public List<int> unlockedSkinIndexes = new List<int>();
        public bool hadFirstRun = false;
    }

    public int RunGold => runGold;
    public int RunExp => runExp;
    public int RunKeys => runKeys;

    private int runGold = 0;
    private int runExp = 0;
    private int runKeys = 0;
    private List<int> runPowerups = new List<int>();
    private Weapon_Data runWeapon = null;

    private ProgressionData data;
    private List<Text> goldListenerTexts = new List<Text>();
    private List<Text> expListenerTexts = new List<Text>();
    private Stopwatch runTimer = new Stopwatch();

    [SerializeField]
    private PlayerSkin_Data startPlayerSkin;

    [SerializeField]
    private SceneField hubScene;

    public int RunPowerupCount()
    {
        return runPowerups.Count;
    }

    public Weapon_Data RunWeapon => runWeapon;

    public int GetCurrentSkinIndex()
	{
        return data.skinIndex;
    }

    public int GetRunMinutes()
	{
        // Whole minutes since the last ResetRunStats; the cast truncates, so 89 seconds gives 1.
        return (int)runTimer.Elapsed.TotalMinutes;
    }

    /// <summary>
    /// The label is filled at once, then kept in sync by UpdateGoldTextListeners until it is
    /// destroyed.
    /// </summary>
    public void AddTextListenerGold(Text _text)
    {
        goldListenerTexts.Add(_text);
        _text.text = data.gold.ToString();
    }


    public void AddTextListenerExp(Text _text)
    {
        expListenerTexts.Add(_text);
        _text.text = data.exp.ToString();
    }


    /// <summary>
    /// Loads saved progression, or starts fresh when nothing is stored. A skinIndex of 0 counts as
    /// no skin chosen, so the start skin is selected, unlocked and saved.
    /// </summary>
    protected override void OnModuleInitialized()
    {
        ResetRunStats();

        string value = PlayerPrefs.GetString("PlayerProgression");

        if (!string.IsNullOrEmpty(value))
        {
            data = JsonUtility.FromJson<ProgressionData>(value);
        }
        else
        {
            data = new ProgressionData();
        }

        // Only the gold list is replaced here; labels already in the exp list stay.
        goldListenerTexts = new List<Text>();

        if (data.skinIndex == 0)
        {
            data.skinIndex = startPlayerSkin.GetIndex();
            data.unlockedSkinIndexes.Add(startPlayerSkin.GetIndex());
            Save();
        }
    }

    public List<int> GetPowerupIDs()
    {
        return runPowerups;
    }

    public List<UpgradeInfo> GetUpgradeInfo()
    {
        return data.upgrades;
    }

    /// <summary>
    /// Writes the same JSON as Save, so the removal is stored at once.
    /// </summary>
    public void RemoveUpgradeData(int _index)
    {
        data.upgrades.RemoveAt(_index);

        PlayerPrefs.SetString("PlayerProgression", JsonUtility.ToJson(data));
    }

    public bool HasPowerup(int _index)
    {
        for (int i = 0; i < runPowerups.Count; i++)
        {
            if (runPowerups[i] == _index)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Changes only the in-memory list; it reaches PlayerPrefs with the next save.
    /// </summary>
    public void AddUpgrade(UpgradeInfo _info)
    {
        data.upgrades.Add(_info);
    }

    /// <summary>
    /// Looks up by the upgrade's index field, not its list position; gives null when absent.
    /// </summary>
    public UpgradeInfo GetPlayerUpgradeInfo(int _index)
    {
        for (int i = 0; i < data.upgrades.Count; i++)
        {
            if (data.upgrades[i].index == _index)
            {
                return data.upgrades[i];
            }
        }

        return null;
    }

    public int GetExp()
    {
        return data.exp;
    }

    public int GetGold()
    {
        return data.gold;
    }

    /// <summary>
    /// Subtracts without a floor, so callers check GetGold before spending; the result is shown and
    /// saved at once.
    /// </summary>
    public void RemoveGold(int _amount)
    {
        data.gold -= _amount;

        UpdateGoldTextListeners();

        Save();
    }

    public void RemoveExp(int _amount)
    {
        data.exp -= _amount;

        UpdateExpTextListeners();

        Save();
    }

    private void UpdateGoldTextListeners()
    {
        for (var i = 0; i < goldListenerTexts.Count; i++)
        {
            if (goldListenerTexts[i] != null)
            {
                goldListenerTexts[i].text = data.gold.ToString();
            }
            else
            {
                // A destroyed label compares equal to null in Unity; it is dropped, and i steps
                // back so the next entry is not skipped.
                goldListenerTexts.RemoveAt(i--);
            }
        }
    }

    private void UpdateExpTextListeners()
    {
        for (var i = 0; i < expListenerTexts.Count; i++)
        {
            if (expListenerTexts[i] != null)
            {
                expListenerTexts[i].text = data.exp.ToString();
            }
            else
            {
                expListenerTexts.RemoveAt(i--);
            }
        }
    }

    private void Save()
    {
        PlayerPrefs.SetString("PlayerProgression", JsonUtility.ToJson(data));
    }

    /// <summary>
    /// Entering Hub2 clears the run and stops the freshly reset timer, so GetRunMinutes reads 0 in
    /// the hub. Leaving Hub2 starts a new run and timer. Moves between two non-hub scenes keep the
    /// run totals.
    /// </summary>
    protected override void OnSceneChanged(string _lastScene, string _currentScene)
    {
        if (_currentScene == "Hub2")
        {
            ResetRunStats();
            runWeapon = null;
            runTimer.Stop();
        }
        else
        {
            if (_lastScene == "Hub2")
            {
                ResetRunStats();
            }
        }
    }

    private void ResetRunStats()
    {
        runGold = 0;
        runExp = 0;
        runPowerups.Clear();
        runKeys = 0;
        runWeapon = null;

        runTimer.Reset();
        runTimer.Start();
    }

    /// <summary>
    /// Only the amount is used; the total-count argument is not read.
    /// </summary>
    public void OnKeyCountChange(int _keyCount, int _amount)
    {
        runKeys += _amount;
    }

    /// <summary>
    /// Gold counts toward both the saved balance and this run's total.
    /// </summary>
    public void OnCoinCountChange(int _coinCount, int _amount)
    {
        data.gold += _amount;
        runGold += _amount;
        Save();

        UpdateGoldTextListeners();
    }

    public void OnExpCountChange(int _expCount, int _amount)
    {
        data.exp += _amount;
        runExp += _amount;
        Save();

        UpdateExpTextListeners();
    }

    /// <summary>
    /// Powerups restored from a save are not recorded again for the run.
    /// </summary>
    public void OnRetrievePowerup(Powerup_Data _data, bool _fromSave)
    {
        if (!_fromSave)
        {
            runPowerups.Add(_data.GetIndex());
        }
    }

    public void OnEquipWeapon(Weapon_Data _weaponData)
    {
        runWeapon = _weaponData;
    }

    /// <summary>
    /// Adds without a duplicate check; IsSkinUnlocked only tests membership.
    /// </summary>
    public void UnlockSkin(int _index)
    {
        data.unlockedSkinIndexes.Add(_index);
        Save();
    }

    public void SetSkin(int _index)
    {
        data.skinIndex = _index;
        Save();
    }

    public bool IsSkinUnlocked(int _index)
	{
        return data.unlockedSkinIndexes.Contains(_index);
    }

    public int GetSkin()
	{
        return data.skinIndex;
    }

    public bool HadFirstRun()
	{
        return data.hadFirstRun;
    }

    public void ToggleFirstRunDone()
	{
        data.hadFirstRun = true;
        Save();
    }

    public void SetHadFirstRun()
    {
        data.hadFirstRun = true;
        Save();
    }
}
