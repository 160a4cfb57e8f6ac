/// <summary>
/// A change to one player stat, carried by weapon data.
/// </summary>
[System.Serializable]
public class StatModifier
{
    public EPlayerStat stat;
    public float amount;
}
