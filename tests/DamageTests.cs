/*
 * Builds damage targets by hand and hits them with damage volumes from the asset set. It checks
 * that every effect and feedback component on a target, and the player's health display, react to
 * hits, heals and death. Targets and droppers are assembled inactive, get their fields through
 * DungeonScenes.Set, and are only then activated, so their startup code sees the wiring. Hit
 * spawns a volume and steps 0.1 s, after which a test reads the outcome; later checks step more
 * time so timed effects can finish.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Hits from damage volumes reach every health listener of the target and the player.
/// </summary>
public class DamageTests : GameTest
{
    /// <summary>
    /// Adds the component, then applies each name and value pair through DungeonScenes.Set. On an
    /// inactive object Awake waits until activation, so the fields are in place first.
    /// </summary>
    static T Add<T>(GameObject _object, params (string, object)[] _fields) where T : Component
    {
        T _component = _object.AddComponent<T>();
        foreach (var (_name, _value) in _fields) DungeonScenes.Set(_component, _name, _value);
        return _component;
    }

    static GameObject Child(GameObject _parent, string _name)
    {
        var _child = new GameObject(_name);
        // worldPositionStays false keeps the child's zero local position, so the child sits
        // exactly at its parent.
        _child.transform.SetParent(_parent.transform, false);
        return _child;
    }

    // A fresh damage volume from the owner, hitting what carries the tag around the point.
    static void Hit(Vector3 _at, float _damage, GameObject _owner, string _tag = "Enemy")
    {
        DamageVolume _volume = Object.Instantiate(AppBase.Assets.prefabDamageVolume);
        _volume.transform.position = _at;
        _volume.Configure(_damage, 0f, 0.05f, 0.5f, _tag, _owner);
        // One 0.1 s step lets the volume act before the caller asserts on the result.
        EngineHost.StepSeconds(0.1f);
    }

    static GameObject Root(string _name, float _hp, Vector3 _at)
    {
        // Every root is tagged Enemy, so Hit's default tag reaches it, pots included. It starts
        // inactive so that components added later wake only when the caller activates it.
        var _root = new GameObject(_name) { tag = "Enemy" };
        _root.SetActive(false);
        _root.transform.position = _at;
        Add<Stats>(_root, ("maxHP", _hp));
        _root.AddComponent<CapsuleCollider>().center = new Vector3(0, 0.5f, 0);
        _root.AddComponent<Rigidbody>().isKinematic = true;
        return _root;
    }

    // An enemy-like target carrying the damage listeners as a prefab would.
    static Stats Target(float _hp, Vector3 _at)
    {
        var _root = Root("Target", _hp, _at);
        _root.AddComponent<NavMeshAgent>();
        var _model = Child(_root, "Model");
        var _renderer = _model.AddComponent<MeshRenderer>();
        _renderer.sharedMaterial = new Material { name = "Mat_Enemy" };
        var _particle = new GameObject("Impact").AddComponent<ParticleSystem>();
        var _sounds = ScriptableObject.CreateInstance<SoundCollection>();
        DungeonScenes.Set(_sounds, "sounds", new[] { new AudioClip { name = "Sfx_Bonk" } });
        // Chance 100 and an amount range of 2 to 2; the lethal hit below leaves exactly two coins.
        var _drop = new DamageEffect_DropItem.DroppableObject { droppableObject = AppBase.Assets.prefabCoin, dropChance = 100, dropAmount = new Vector2(2, 2) };
        Add<DamageEffect_PushBack>(_root, ("distance", 1f));
        // The flash wakes first and instances the material the invulnerable look waits for.
        Add<DamageFeedback_HitFlash>(_root, ("renderer", _renderer));
        Add<DamageFeedback_Invulnerable>(_root, ("entityRenderer", _renderer));
        Add<DamageFeedback_HitParticle>(_root, ("particlePrefab", _particle));
        Add<DamageFeedback_DeathParticle>(_root, ("particlePrefab", _particle), ("particles", 3f), ("loops", 4));
        // Logged at wake for its zero particle count; its loops must not fail at death.
        Add<DamageFeedback_DeathParticle>(Child(_root, "Sparks"), ("particlePrefab", _particle), ("loops", 2));
        // A look of its own that still shows the shared material when invulnerability starts.
        var _glow = Child(_root, "Glow").AddComponent<MeshRenderer>();
        _glow.sharedMaterial = new Material { name = "Mat_Glow" };
        Add<DamageFeedback_Invulnerable>(_glow.gameObject, ("entityRenderer", _glow));
        Add<DamageFeedback_PlaySound>(_root, ("hitSounds", _sounds), ("deathSounds", _sounds));
        Add<DamageFeedback_ScaleOnhit>(_root);
        Add<DamageEffect_DropItem>(_root, ("droppableObjects", new[] { _drop }));
        Add<DamageEffect_GivePlayerExp>(_root, ("amount", 5));
        Add<DamageFeedback_FadeOnDeath>(_model, ("renderers", new Renderer[] { _renderer }), ("minTime", 0.1f), ("maxTime", 0.2f));
        Add<DamageEffect_DisableOnDeath>(Child(_root, "Shadow"));
        // The health bar object is the slider's parent and holds the fill Image. It stays hidden
        // until the first hit and tracks the current HP on its slider, and its CanvasGroup fades
        // to 0 after a stretch without hits.
        var _slider = Child(Child(_root, "HealthBar"), "Slider");
        _slider.AddComponent<Slider>();
        _slider.AddComponent<CanvasGroup>();
        Add<HealthBar>(_slider.transform.parent.gameObject, ("healthBarImage", Child(_slider, "Fill").AddComponent<Image>()));
        _root.SetActive(true);
        return _root.GetComponent<Stats>();
    }

    /// <summary>
    /// Counts plays of one clip across every AudioSource in the scene, so sounds from any source,
    /// on the target or elsewhere, are included.
    /// </summary>
    static int Sounds(string _clip) => Object.FindObjectsOfType<AudioSource>().Sum(a => a.played.Count(c => c.name == _clip));

    [Fact]
    public void HitsReachEveryListenerOfTheTargetUntilItDies()
    {
        Player _player = Object.Instantiate(AppBase.Assets.prefabPlayer);
        Stats _target = Target(4, new Vector3(2, 0, 0));
        HealthBar _bar = _target.GetComponentInChildren<HealthBar>(true);
        MeshRenderer _model = _target.GetComponentInChildren<MeshRenderer>();
        var _bossBar = new GameObject("BossBar");
        _bossBar.SetActive(false);
        var _bossSlider = _bossBar.AddComponent<Slider>();
        // The boss bar is wired while inactive and subscribed to the target before activation.
        // From then on its slider follows the target's HP: 3 after the first hit and 3.5 after the
        // heal.
        Add<HealthBarBoss>(_bossBar, ("slider", _bossSlider), ("canvasGroup", _bossBar.AddComponent<CanvasGroup>())).AddListener(_target);
        _bossBar.SetActive(true);
        EngineHost.StepSeconds(0.2f);
        var _particles = _target.GetComponentsInChildren<ParticleSystem>(true);
        Assert.False(_bar.gameObject.activeSelf);

        Hit(_target.transform.position, 1f, _player.gameObject);
        // 4 HP less 1 damage leaves 3, which the bar's slider shows. Meanwhile the flash swaps in
        // the Shader_Hit material and the scale grows past 1.
        Assert.Equal(3f, _target.MinHP);
        Assert.True(_bar.gameObject.activeSelf);
        Assert.Equal(3f, _bar.GetComponentInChildren<Slider>().value);
        Assert.Equal("Shader_Hit", _model.sharedMaterial.shader.name);
        Assert.True(_target.transform.localScale.x > 1.01f);
        Assert.Equal(1, _particles[0].playCount);
        Assert.Equal(1, Sounds("Sfx_Bonk"));
        // No coins yet: drops come only with death.
        Assert.Empty(Object.FindObjectsOfType<Coin>());

        EngineHost.StepSeconds(1f);
        // Pushed a unit away from the player at the origin; the bar follows; the flash is over.
        Assert.Equal(3f, _target.transform.position.x, 1);
        Assert.Equal(3f, _bar.transform.position.x, 1);
        Assert.Equal(Vector3.one, _target.transform.localScale);
        Assert.Null(_model.sharedMaterial.shader);
        Assert.Equal(3f, _bossSlider.value);

        // Invulnerability for 0.5 s shows Shader_Invisible on both looks at 0.3 s. By 0.6 s the
        // model's own material is back and the glow again shows Mat_Glow.
        _target.SetInvulnerable(0.5f, true);
        EngineHost.StepSeconds(0.3f);
        Assert.Equal("Shader_Invisible", _model.sharedMaterial.shader.name);
        MeshRenderer _glow = _target.transform.Find("Glow").GetComponent<MeshRenderer>();
        Assert.Equal("Shader_Invisible", _glow.sharedMaterial.shader.name);
        EngineHost.StepSeconds(0.3f);
        Assert.Null(_model.sharedMaterial.shader);
        Assert.Equal("Mat_Glow", _glow.sharedMaterial.name);
        // Healing 0.5 raises 3 to 3.5. After 2.5 s without a hit, the small bar's CanvasGroup has
        // faded to 0.
        _target.Heal(0.5f);
        EngineHost.StepSeconds(2.5f);
        Assert.Equal(3.5f, _bossSlider.value);
        Assert.Equal(0f, _bar.GetComponentInChildren<CanvasGroup>().alpha);

        // 5 damage against 3.5 HP is lethal, and HP stops at 0 rather than going to -1.5.
        Hit(_target.transform.position, 5f, _player.gameObject);
        EngineHost.StepSeconds(1.5f);
        Assert.Equal(0f, _target.MinHP);
        Assert.False(_model.gameObject.activeSelf);
        Assert.False(_target.transform.Find("Shadow").gameObject.activeSelf);
        Assert.False(_bar.gameObject.activeSelf);
        Assert.Equal(0f, _bossSlider.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(4, _particles.Skip(1).Sum(p => p.playCount));
        // Hit and death sounds share the one Sfx_Bonk collection, so the count goes from 1 after
        // the first hit to 3 after the lethal one.
        Assert.Equal(3, Sounds("Sfx_Bonk"));
        Assert.Equal(2, Object.FindObjectsOfType<Coin>().Length);
        Assert.Equal(5, _player.Inventory.Exp);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Lists the active heart images by sprite name, without the Sprite_Heart prefix; for example,
    /// 1.5 of 3 HP reads Full,Half,Empty.
    /// </summary>
    static string Hearts(Player _player) => string.Join(",", _player.GetComponentInChildren<Player_HeartIndicator>().GetComponentsInChildren<Image>(true)
        .Where(i => i.gameObject.activeSelf).Select(i => i.sprite.name.Replace("Sprite_Heart", "")));

    [Fact]
    public void PlayerTakesNoDamageWhileInvulnerableAndHealsStopAtMaxHP()
    {
        Player _player = Object.Instantiate(AppBase.Assets.prefabPlayer);
        GameObject _pulse = _player.GetComponentInChildren<Player_ScreenDamageIndicator>().gameObject;
        EngineHost.Step();
        Assert.Equal("Full,Full,Full", Hearts(_player));

        // 1.5 damage from 3 HP leaves one full, one half and one empty heart.
        Hit(_player.transform.position, 1.5f, null, "Player");
        Assert.Equal("Full,Half,Empty", Hearts(_player));
        Assert.True(_pulse.activeSelf);
        // Comes right after the first hit and is ignored, so HP stays 1.5.
        Hit(_player.transform.position, 1f, null, "Player");
        Assert.Equal(1.5f, _player.Stats.MinHP);

        EngineHost.StepSeconds(1.2f);
        Assert.False(_pulse.activeSelf);
        // The pulse, inactive now, still hears the next hit.
        Hit(_player.transform.position, 0.5f, null, "Player");
        // 0.5 damage from 1.5 HP leaves 1, which is one full heart.
        Assert.Equal("Full,Empty,Empty", Hearts(_player));
        Assert.True(_pulse.activeSelf);

        // Healing 5 from 1 is capped at the max of 3. Raising max HP by 1 adds a fourth heart that
        // stays empty, so the added HP is not filled in.
        _player.Stats.Heal(5f);
        Assert.Equal(3f, _player.Stats.MinHP);
        _player.Stats.IncreaseHealth(1);
        Assert.Equal("Full,Full,Full,Empty", Hearts(_player));
    }

    [Fact]
    public void APotBreaksOnceAndTheDeadTakeNoDamageNorHeal()
    {
        // Builds floor 2 and returns its player, who is the attacker here.
        Player _player = Program.BuildFloor("SEED1234", 2);
        GameObject _pot = Root("Pot", 1f, _player.transform.position + new Vector3(3, 0, 0));
        var _animator = _pot.AddComponent<Animator>();
        Add<Pot>(_pot, ("Regular", Child(_pot, "Regular")), ("Breakable", Child(_pot, "Breakable")));
        // Only the regular look shows before the break; the hit swaps the two looks and disables
        // the collider.
        _pot.transform.Find("Breakable").gameObject.SetActive(false);
        // Exp grows with the floor: 2 x (2 + 1).
        Add<DamageEffect_GivePlayerExp>(_pot, ("amount", 2));
        _pot.SetActive(true);
        Stats _stats = _pot.GetComponent<Stats>();

        Hit(_pot.transform.position, 1f, _player.gameObject);
        Assert.False(_pot.transform.Find("Regular").gameObject.activeSelf);
        Assert.True(_pot.transform.Find("Breakable").gameObject.activeSelf);
        Assert.False(_pot.GetComponent<Collider>().enabled);
        // The break animation is picked among three states.
        Assert.Matches("^Break[123]$", _animator.lastState);
        Assert.Equal(6, _player.Inventory.Exp);

        // At 0 HP, Damage returns null and Heal does nothing, and no second break animation or exp
        // award follows.
        Assert.Null(_stats.Damage(1f, _pot.transform.position, _player.gameObject));
        _stats.Heal(1f);
        Assert.Equal(0f, _stats.MinHP);
        Assert.Single(_animator.statesPlayed);
        Assert.Equal(6, _player.Inventory.Exp);
    }

    [Fact]
    public void EachDropperPicksItsEntryByTheShareOfItsChance()
    {
        // Equal chances of 100: every dropper drops, either entry as often.
        var _coin = new DamageEffect_DropItem.DroppableObject { droppableObject = AppBase.Assets.prefabCoin, dropChance = 100 };
        var _key = new DamageEffect_DropItem.DroppableObject { droppableObject = AppBase.Assets.prefabKey, dropChance = 100 };
        for (int i = 0; i < 40; i++)
        {
            var _dropper = new GameObject("Dropper");
            _dropper.SetActive(false);
            Add<DamageEffect_DropItem>(_dropper, ("droppableObjects", new[] { _coin, _key }));
            _dropper.SetActive(true);
            // OnDeath is called directly, with no damage; one item per dropper makes 40 in all.
            _dropper.GetComponent<DamageEffect_DropItem>().OnDeath();
        }
        Assert.Equal(40, Object.FindObjectsOfType<Coin>().Length + Object.FindObjectsOfType<Key>().Length);
        // Coins average 20 of 40, and the band of 8 to 32 leaves room for random variation, so the
        // test rarely fails by chance.
        Assert.InRange(Object.FindObjectsOfType<Coin>().Length, 8, 32);
    }
}
