using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Health of an entity. Tells the IDamageable, IHealable and IInvulnerable components on its
/// object and children (inactive ones included) and any added listener about hits, death, heals
/// and invulnerability.
/// </summary>
public class Stats : AppBase
{
    [SerializeField]
    private float maxHP = 3f;
    private float minHP;

    private bool isInvulnerable;
    private Coroutine invulnerableRoutine;
    private Collider entityCollider;

    private bool initialized;
    private List<IDamageable> damageables;
    private List<IHealable> healables;
    private List<IInvulnerable> invulnerables;

    /// <summary>
    /// Current HP.
    /// </summary>
    public float MinHP { get { Initialize(); return minHP; } }
    public float MaxHP { get { Initialize(); return maxHP; } }
    public bool IsDamaged => MinHP < MaxHP;
    public bool IsInvulnerable => isInvulnerable;

    public Collider Collider
    {
        get
        {
            if (entityCollider == null)
            {
                entityCollider = GetComponent<Collider>();
                if (entityCollider == null)
                {
                    entityCollider = GetComponentInChildren<Collider>(true);
                }
            }

            return entityCollider;
        }
    }

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Runs once, at Awake or at the first use before it: full HP and the listeners found on the
    /// object and its children.
    /// </summary>
    private void Initialize()
    {
        if (initialized)
        {
            return;
        }

        initialized = true;
        minHP = maxHP;

        damageables = new List<IDamageable>(GetComponentsInChildren<IDamageable>(true));
        healables = new List<IHealable>(GetComponentsInChildren<IHealable>(true));
        invulnerables = new List<IInvulnerable>(GetComponentsInChildren<IInvulnerable>(true));

        OnInitialized();
    }

    /// <summary>
    /// Extra setup of derived stats, run once by Initialize.
    /// </summary>
    protected virtual void OnInitialized()
    {
    }

    public void AddListener(IDamageable _damageable, IHealable _healable, IInvulnerable _invulnerable = null)
    {
        Initialize();

        if (_damageable != null && !damageables.Contains(_damageable))
        {
            damageables.Add(_damageable);
        }

        if (_healable != null && !healables.Contains(_healable))
        {
            healables.Add(_healable);
        }

        if (_invulnerable != null && !invulnerables.Contains(_invulnerable))
        {
            invulnerables.Add(_invulnerable);
        }
    }

    /// <summary>
    /// Takes _amount HP unless invulnerable or dead, tells every IDamageable and, when HP reaches
    /// 0, calls OnDeath on each. Returns the hit's info, or null when no damage was done.
    /// </summary>
    public DamageInfo Damage(float _amount, Vector3 _hitLocation, GameObject _cause)
    {
        Initialize();

        if (isInvulnerable || minHP <= 0f)
        {
            return null;
        }

        minHP = Mathf.Max(0f, minHP - _amount);

        Vector3 causeLocation = _cause != null ? _cause.transform.position : _hitLocation;
        string causeTag = _cause != null ? _cause.tag : string.Empty;
        DamageInfo info = new DamageInfo(minHP, maxHP, _hitLocation, causeLocation, causeTag, _amount);

        // By index, since a listener may add another while it is told.
        for (int i = 0; i < damageables.Count; i++)
        {
            if (IsAlive(damageables[i]))
            {
                damageables[i].OnDamaged(info);
            }
        }

        if (minHP <= 0f)
        {
            for (int i = 0; i < damageables.Count; i++)
            {
                if (IsAlive(damageables[i]))
                {
                    damageables[i].OnDeath();
                }
            }
        }

        return info;
    }

    /// <summary>
    /// Gives back up to _amount HP, never above MaxHP; the dead are not healed.
    /// </summary>
    public void Heal(float _amount)
    {
        Initialize();

        if (minHP <= 0f)
        {
            return;
        }

        minHP = Mathf.Min(maxHP, minHP + _amount);
        NotifyHealed();
    }

    /// <summary>
    /// Raises MaxHP; current HP stays as it is (Heal fills it).
    /// </summary>
    public void IncreaseHealth(int _amount)
    {
        Initialize();

        maxHP += _amount;
        NotifyHealed();
    }

    /// <summary>
    /// Turns invulnerability on or off. On with _seconds above 0 ends by itself after that time;
    /// on with 0 seconds lasts until it is set off.
    /// </summary>
    public void SetInvulnerable(float _seconds, bool _invulnerable)
    {
        Initialize();

        if (invulnerableRoutine != null)
        {
            StopCoroutine(invulnerableRoutine);
            invulnerableRoutine = null;
        }

        bool changed = isInvulnerable != _invulnerable;
        isInvulnerable = _invulnerable;

        if (changed)
        {
            NotifyInvulnerable(_invulnerable);
        }

        if (_invulnerable && _seconds > 0f)
        {
            if (gameObject.activeInHierarchy)
            {
                invulnerableRoutine = StartCoroutine(EndInvulnerable(_seconds));
            }
            else
            {
                Debug.LogFormat("{0} is inactive, its invulnerability will not end by itself", gameObject.name);
            }
        }
    }

    private IEnumerator EndInvulnerable(float _seconds)
    {
        yield return new WaitForSeconds(_seconds);

        invulnerableRoutine = null;
        isInvulnerable = false;
        NotifyInvulnerable(false);
    }

    private void NotifyHealed()
    {
        for (int i = 0; i < healables.Count; i++)
        {
            if (IsAlive(healables[i]))
            {
                healables[i].OnHealed(minHP, maxHP);
            }
        }
    }

    private void NotifyInvulnerable(bool _invulnerable)
    {
        for (int i = 0; i < invulnerables.Count; i++)
        {
            if (IsAlive(invulnerables[i]))
            {
                invulnerables[i].BecameInvulnerable(_invulnerable);
            }
        }
    }

    /// <summary>
    /// False for a listener that is a destroyed Unity object.
    /// </summary>
    private static bool IsAlive(object _listener)
    {
        Object unityObject = _listener as Object;
        if (unityObject is Object)
        {
            return unityObject != null;
        }

        return _listener != null;
    }
}
