using System.Linq;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using Xunit;

/// <summary>
/// Player control, attack, sound and camera: the shipped player prefab in a code-built
/// scene, driven by Rewired input over stepped frames.
/// </summary>
public class PlayerTests : GameTest
{
    const string Slot = "Visualisation/SwordPivot/WeaponSlot";

    class Lever : MonoBehaviour, IInteractable
    {
        public int uses;
        public void OnInteract() { uses++; }
        public void OnInteractRange(bool _interacting) { }
    }

    static Player Spawn()
    {
        var _player = Object.Instantiate(AppBase.Assets.prefabPlayer).GetComponent<Player>();
        EngineHost.Step();
        return _player;
    }

    static void Press(string _button)
    {
        EngineHost.SetButton(_button, true);
        EngineHost.Step();
        EngineHost.SetButton(_button, false);
    }

    static object Field(System.Type _type, string _name, object _of) =>
        _type.GetField(_name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_of);

    static bool Controllable(Player _player) => (bool)Field(typeof(Player), "isControllable", _player);

    static AudioSource Source(string _name) => (AudioSource)Field(typeof(Module_Sound), _name, Module<Module_Sound>());

    static GameObject Child(Player _player, string _path) => _player.transform.Find(_path).gameObject;

    static CinemachineVirtualCamera HitCamera(Player _player) => Child(_player, "CameraRig/HitVCam").GetComponent<CinemachineVirtualCamera>();

    // A Skully standing still (its AI off) with 36 HP.
    static Stats Skully(Vector3 _position)
    {
        GameObject _enemy = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Enemies/Skully"), _position, Quaternion.identity);
        _enemy.GetComponent<Enemy_Skully>().enabled = false;
        Stats _stats = _enemy.GetComponent<Stats>();
        _stats.IncreaseHealth(30);
        _stats.Heal(30);
        return _stats;
    }

    [Fact]
    public void PlayerWalksRollsPausesInteractsAndIsMoved()
    {
        Player _player = Spawn();
        Assert.Same(_player, Module<Module_PlayerContext>().GetPlayer());
        Assert.Equal("Old Sword", Module<Module_PlayerProgression>().RunWeapon.Name);
        Assert.False(Child(_player, Slot).activeSelf);

        // The camera looks along +z: right on the stick walks +x at 5/s, turning 15 degrees a frame.
        EngineHost.SetAxis("Horizontal", 1f);
        EngineHost.Step();
        Assert.Equal(5f / 60f, _player.transform.position.x, 3);
        EngineHost.Step();
        Assert.Equal(15f, Vector3.Angle(Vector3.forward, _player.transform.forward), 1);
        EngineHost.StepSeconds(0.5f);
        float _x = _player.transform.position.x;
        EngineHost.StepSeconds(1f);
        EngineHost.SetAxis("Horizontal", 0f);
        Assert.Equal(5f, _player.transform.position.x - _x, 2);
        Assert.Equal(0f, _player.transform.position.z, 3);

        // Roll: 3 units along the facing, invulnerable; during an attack a jump back of 1.5.
        _x = _player.transform.position.x;
        Press("Roll");
        Assert.Equal("Roll", _player.Animator.lastState);
        Assert.True(_player.Stats.IsInvulnerable);
        EngineHost.StepSeconds(0.4f);
        Assert.Equal(3f, _player.transform.position.x - _x, 2);
        _x = _player.transform.position.x;
        Press("Attack");
        Press("Roll");
        Assert.Equal("JumpBack", _player.Animator.lastState);
        EngineHost.StepSeconds(0.6f);
        Assert.Equal(-1.5f, _player.transform.position.x - _x, 1);

        // OpenMenu pauses (gameplay HUD hidden, pause menu shown); Roll unpauses.
        Press("OpenMenu");
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Child(_player, "HUD/Gameplay").activeSelf);
        Assert.True(Child(_player, "HUD/PauseMenu").activeSelf);
        Press("Roll");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Child(_player, "HUD/Gameplay").activeSelf);
        Assert.False(Child(_player, "HUD/PauseMenu").activeSelf);

        // An interactable in range takes the Attack press instead of a swing.
        var _lever = new GameObject("Lever");
        _lever.AddComponent<BoxCollider>().isTrigger = true;
        Lever _uses = _lever.AddComponent<Lever>();
        _lever.AddComponent<InteractionBase>();
        _lever.transform.position = _player.transform.position;
        EngineHost.Step();
        Press("Attack");
        Assert.Equal(1, _uses.uses);
        Assert.False(_player.IsAttacking);
        Object.Destroy(_lever);

        // Warp (room warp: 3 s), Push, WalkTo and ApplyPushback move it and give control back.
        _player.Warp(new Vector3(10f, 0f, 10f));
        EngineHost.StepSeconds(2.9f);
        Assert.False(Controllable(_player));
        Assert.Equal(new Vector3(10f, 0f, 10f), _player.transform.position);
        EngineHost.StepSeconds(0.2f);
        Assert.True(Controllable(_player));
        _player.Push(new Vector3(0f, 0f, 2f));
        EngineHost.Step();
        Assert.False(Controllable(_player));
        Assert.True(EngineHost.StepUntil(() => Controllable(_player), 300));
        Assert.Equal(12f, _player.transform.position.z, 1);
        _player.WalkTo(new Vector3(8f, 0f, 12f));
        EngineHost.StepSeconds(0.55f);
        Assert.True(Controllable(_player));
        Assert.Equal(8f, _player.transform.position.x, 3);
        _player.ApplyPushback(new Vector3(-1f, 5f, 0f), 2f);
        Assert.Equal(6f, _player.transform.position.x, 3);
        Assert.False(Controllable(_player));
        EngineHost.StepSeconds(0.55f);
        Assert.True(Controllable(_player));

        // Disabling the player hides the HUD that listens for it; enabling shows it again.
        _player.gameObject.SetActive(false);
        Assert.False(Child(_player, "HUD/Gameplay").activeSelf);
        _player.gameObject.SetActive(true);
        Assert.True(Child(_player, "HUD/Gameplay").activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AttackAimsHitsChainsLightningShowsNumbersAndShakes()
    {
        // The run's weapon is the Storm Blade (lightning); every sword hit is critical (9-15).
        Module<Module_PlayerProgression>().OnEquipWeapon(Resources.Load<Weapon_Data>("Data/Weapons/Weapon_StormBlade"));
        Player _player = Spawn();
        Assert.Equal("Storm Blade", _player.WeaponData.Name);
        // With the shipped Config every critical roll is told from every normal one.
        Resources_Config _config = AppBase.Config;
        Assert.All(Enumerable.Range(_config.playerDamage.x, _config.playerDamage.y - _config.playerDamage.x + 1),
            d => Assert.True(!_player.Stats.IsDamageCritical(d) && _player.Stats.IsDamageCritical(d * _config.playerCritDamage)));
        _player.Stats.ModifyStatValue(EPlayerStat.AttackDamage, 1f);
        _player.Stats.ModifyStatValue(EPlayerStat.CritChance, 1f);
        Stats _first = Skully(new Vector3(0.7f, 0f, 0f));
        Stats _second = Skully(new Vector3(2.2f, 0f, 0f));
        EngineHost.Step();

        Press("Attack");
        Assert.Equal(1f, _player.transform.forward.x, 3);
        Assert.True(Child(_player, Slot).activeSelf);
        Assert.Equal("Attack", _player.Animator.lastState);
        Assert.StartsWith("Sfx_Swing_", Source("playerSource").played.Last().name);
        Assert.True(EngineHost.StepUntil(() => _first.IsDamaged, 30));

        // Sword plus a 2-3 lightning tick; the tick chains to the second enemy with a second beam.
        Assert.InRange(36f - _first.MinHP, 11f, 18f);
        Assert.InRange(36f - _second.MinHP, 2f, 3f);
        Assert.Equal(2, Object.FindObjectsOfType<Beam>().Length);
        Assert.Equal("Sfx_OnHit_1", Source("playerSource").played.Last().name);
        Assert.Equal(200, HitCamera(_player).m_Priority);
        Assert.Equal(0f, _player.GetComponentInChildren<CinemachineBrain>().m_DefaultBlend.m_Time);

        // Numbers: the sword's bounces, the lightning's (the tick dealt) do not.
        string _tick = (36f - _second.MinHP).ToString();
        EngineHost.StepSeconds(0.1f);
        var _texts = Child(_player, "HUD/Gameplay/DamageNumbers").GetComponentsInChildren<UnityEngine.UI.Text>().Where(t => t.gameObject.activeSelf).ToList();
        Assert.Equal(3, _texts.Count);
        Assert.Equal(new[] { _tick, _tick }, _texts.Where(t => t.transform.localScale.x == 1f).Select(t => t.text));
        Assert.InRange(float.Parse(_texts.Single(t => t.transform.localScale.x > 1f).text), 9f, 15f);

        // Three ticks in all; the sword hides; the beams go back to their pool.
        EngineHost.StepSeconds(2f);
        Assert.InRange(36f - _second.MinHP, 6f, 9f);
        Assert.False(Child(_player, Slot).activeSelf);
        Assert.Empty(Object.FindObjectsOfType<Beam>());

        // Attacking during a roll dashes; the stab upgrade swaps the attack.
        Press("Roll");
        Press("Attack");
        Assert.Equal("DashAttack", _player.Animator.lastState);
        EngineHost.StepSeconds(1f);
        Resources.Load<EntityEffect>("Data/UpgradeEffects/Effect_UnlockStab").ApplyEffect(_player.gameObject);
        Press("Attack");
        Assert.Equal("Stab", _player.Animator.lastState);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SoundChannelsMusicCollectionsAndCameraShakeAndDeath()
    {
        Player _player = Spawn();
        var _sound = Module<Module_Sound>();
        AudioClip _a = new AudioClip { name = "A" }, _b = new AudioClip { name = "B" };
        _sound.PlayPlayerSound(_a, 0.8f, 0.5f);
        _sound.PlayEnemySound(_b, 1.2f);
        _sound.PlayPlayerSound(null);
        _sound.PlayEnvSound(null);
        Assert.Equal("A (one shot) pitch 0.8 volume 0.5", Source("playerSource").playLog.Single().ToString());
        Assert.Equal(1.2f, Source("enemySource").playLog.Single().pitch);
        Assert.Empty(Source("environmentSource").played);

        // The first track loops and fades in over 3 s; the next one just plays; StopMusic clears it.
        AudioSource _music = Source("musicSource");
        _sound.PlayMusic(_a);
        Assert.True(_music.isPlaying && _music.loop);
        Assert.Equal(0f, _music.volume);
        EngineHost.StepSeconds(1.5f);
        Assert.InRange(_music.volume, 0.5f, 0.9f);
        EngineHost.StepSeconds(1.6f);
        _sound.PlayMusic(_a);
        _sound.PlayMusic(_b);
        Assert.Equal(new[] { "A", "B" }, _music.played.Select(c => c.name));
        Assert.Equal(1f, _music.volume);
        _sound.StopMusic();
        Assert.Null(_music.clip);
        Assert.False(_music.isPlaying);

        // Collections give one of their clips; an empty one logs and gives none.
        Assert.StartsWith("Sfx_Step_", Resources.Load<SoundCollection>("Data/Sounds/Sounds_PlayerSteps").GetRandomSound().name);
        var _empty = ScriptableObject.CreateInstance<SoundCollection>();
        JsonUtility.FromJsonOverwrite("{\"sounds\":[]}", _empty);
        Assert.Null(_empty.GetRandomSound());
        Assert.Contains("Sound collection is empty", EngineHost.Logs);

        // Animation events on the skin: a step on the minimal channel, a roll on the player's.
        _player.Animator.gameObject.SendMessage("StepLeft");
        _player.Animator.gameObject.SendMessage("Roll");
        Assert.StartsWith("Sfx_Step_", Source("playerMinimalSource").played.Single().name);
        Assert.InRange(Source("playerMinimalSource").playLog[0].pitch, 0.95f, 1.05f);
        Assert.StartsWith("Sfx_Roll_", Source("playerSource").played.Last().name);

        // Hit shake: the hit camera goes over the main one with a cut, and back after its time.
        var _brain = _player.GetComponentInChildren<CinemachineBrain>();
        CameraManager.Instance.ApplyHitShake(0.5f);
        EngineHost.StepSeconds(0.45f);
        Assert.Equal(200, HitCamera(_player).m_Priority);
        Assert.Equal(0f, _brain.m_DefaultBlend.m_Time);
        EngineHost.StepSeconds(0.1f);
        Assert.Equal(0, HitCamera(_player).m_Priority);
        Assert.Equal(0.3f, _brain.m_DefaultBlend.m_Time);

        // Death: a 3 s blend to the death camera, which orbits at 5 degrees a second.
        _player.Stats.Damage(99f, _player.transform.position, null);
        Assert.Equal(3f, _brain.m_DefaultBlend.m_Time);
        var _death = Child(_player, "CameraRig/DeathVCam");
        Assert.Equal(200, _death.GetComponent<CinemachineVirtualCamera>().m_Priority);
        EngineHost.StepSeconds(1f);
        Assert.True(_death.activeSelf);
        Assert.Equal(5f, _death.GetComponent<CinemachineOrbitalTransposer>().m_XAxis.Value, 1);
        Assert.Empty(EngineHost.Exceptions);
    }
}
