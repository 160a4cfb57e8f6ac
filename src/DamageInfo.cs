using UnityEngine;

/// <summary>
/// What a hit did: the target's HP after it, where it landed, where its cause stood, the cause's
/// tag and the amount.
/// </summary>
public class DamageInfo
{
    private float minHP;
    private float maxHP;
    private Vector3 hitLocation;
    private Vector3 causeLocation;
    private string tag;
    private float amount;

    public float MinHP => minHP;
    public float MaxHP => maxHP;
    public Vector3 Hitlocation => hitLocation;
    public Vector3 Causelocation => causeLocation;
    public string Tag => tag;
    public float Amount => amount;

    public DamageInfo(float _minHP, float _maxHP, Vector3 _hitLocation, Vector3 _causeLocation, string _tag, float _amount)
    {
        minHP = _minHP;
        maxHP = _maxHP;
        hitLocation = _hitLocation;
        causeLocation = _causeLocation;
        tag = _tag;
        amount = _amount;
    }
}
