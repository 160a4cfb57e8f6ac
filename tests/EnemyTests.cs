/*
 * Spawns each shipped enemy prefab near the player through an EnemySpawner and checks how it
 * closes in, how it damages the player, and what happens when it dies. Arena seeds
 * UnityEngine.Random and places the player and the spawner. The engine only moves forward through
 * EngineHost.Step, StepSeconds and StepUntil, so every assertion reads the state after a given
 * amount of simulated time. Hit stands for a player attack: it drops a short-lived damage volume
 * that targets "Enemy" and passes the player's object as its source, then steps 0.1 s so the hit
 * lands. Most tests end by requiring that EngineHost recorded no exception.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// Enemies activated by an EnemySpawner hunt and hurt the player, and their deaths count.
/// </summary>
public class EnemyTests : GameTest
{
    /// <summary>
    /// Counts fired shots by sound: it adds up, over every AudioSource in the scene, the entries in
    /// its played record named "Sfx_Fire". Pooled projectiles still show up in this count, because
    /// it looks at sounds rather than projectile objects.
    /// </summary>
    static int Shots() => Object.FindObjectsOfType<AudioSource>().Sum(a => a.played.Count(c => c.name == "Sfx_Fire"));

    /// <summary>
    /// Resources.Load returns null for an unknown name, so a misspelt enemy name fails at its first
    /// use and not here.
    /// </summary>
    static EnemyBase Enemy(string _name) => Resources.Load<EnemyBase>("Prefabs/Enemies/" + _name);

    // The player at the origin and a spawner at the point.
    static (Player, EnemySpawner) Arena(Vector3 _spawnAt)
    {
        // A fixed seed makes anything that draws from UnityEngine.Random play out the same way on
        // every run.
        Random.InitState(7);
        Player _player = Object.Instantiate(AppBase.Assets.prefabPlayer);
        return (_player, Object.Instantiate(AppBase.Assets.prefabEnemySpawner, _spawnAt, Quaternion.identity));
    }

    // The player's hit: a fresh damage volume on the enemies around the point.
    static void Hit(Vector3 _at, float _damage, Player _player)
    {
        DamageVolume _volume = Object.Instantiate(AppBase.Assets.prefabDamageVolume);
        _volume.transform.position = _at;
        // The volume is tagged for "Enemy" and takes the player's object as its source. The Skully
        // test relies on that source when it checks the experience gained from the kill.
        _volume.Configure(_damage, 0f, 0.05f, 0.5f, "Enemy", _player.gameObject);
        // The volume needs a physics step to overlap its targets, so the caller can assert on
        // damage as soon as this returns.
        EngineHost.StepSeconds(0.1f);
    }

    [Fact]
    public void SkullyChargesThroughThePlayerAndItsDeathReachesItsSpawner()
    {
        var (_player, _spawner) = Arena(new Vector3(4, 0, 0));
        int _deaths = 0;
        _spawner.SpawnEnemy(Enemy("Skully"), () => _deaths++);
        // The player starts below 3 HP only once the charge has hit, and the test allows up to
        // 1200 steps for that.
        Assert.True(EngineHost.StepUntil(() => _player.Stats.MinHP < 3f, 1200));
        Assert.Equal(2f, _player.Stats.MinHP);
        var _skully = Object.FindObjectOfType<Enemy_Skully>();
        Assert.Contains("Skull_Attack", _skully.GetComponentInChildren<Animator>().statesPlayed);

        // 6 damage is enough to take Skully to 0 HP in a single hit.
        Hit(_skully.transform.position, 6f, _player);
        Assert.Equal(0f, _skully.GetComponent<Stats>().MinHP);
        // Dead Skully stops pathing, loses its tag, and its child damage volume is switched off,
        // so the body neither moves nor hurts.
        Assert.False(_skully.GetComponent<NavMeshAgent>().enabled);
        Assert.Equal("Untagged", _skully.tag);
        Assert.False(_skully.transform.Find("DamageVolume").gameObject.activeSelf);
        // The callback given to SpawnEnemy runs once per death.
        Assert.Equal(1, _deaths);
        Assert.Equal(5, _player.Inventory.Exp);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void DemonSkullFiresItsPooledProjectileOnlyOnceItSeesThePlayer()
    {
        // Spawned 9 units away, outside its 5-unit sight, so it has to approach before the first
        // projectile can appear.
        var (_player, _spawner) = Arena(new Vector3(9, 0, 0));
        _spawner.SpawnEnemy(Enemy("DemonSkull"), () => { });

        Assert.True(EngineHost.StepUntil(() => Object.FindObjectOfType<Projectile>() != null, 1200));
        var _live = Object.FindObjectOfType<Enemy_DemonSkull>();
        Projectile _first = Object.FindObjectOfType<Projectile>();
        // Its 5-unit sight ray reaches the player's capsule only from here on.
        Assert.InRange(Vector3.Distance(_live.transform.position, _player.transform.position), 4.5f, 5.31f);
        Assert.True(EngineHost.StepUntil(() => _player.Stats.MinHP < 3f, 300));
        // One fireball costs 0.5 HP, taking the player from 3 to 2.5.
        Assert.Equal(2.5f, _player.Stats.MinHP);

        // Later shots reuse the pooled fireball once it has gone out.
        Assert.False(EngineHost.StepUntil(() => Object.FindObjectsOfType<Projectile>().Any(p => p != _first), 360));
        Assert.True(Shots() >= 3);

        // After the player's death it ends the shot under way and fires no more.
        _player.Stats.SetInvulnerable(0f, false);
        _player.Stats.Damage(100f, _player.transform.position, null);
        EngineHost.StepSeconds(3f);
        // The count is taken after 3 s so the shot already under way can finish first.
        int _shots = Shots();
        EngineHost.StepSeconds(6f);
        Assert.Equal(_shots, Shots());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EvilKnightStrikesThePlayerInFrontWithThreeGroundHits()
    {
        // A diagonal spawn point, so the knight has to turn before it strikes.
        var (_player, _spawner) = Arena(new Vector3(5, 0, 3));
        _spawner.SpawnEnemy(Enemy("EvilKnight"), () => { });

        Assert.True(EngineHost.StepUntil(() => _player.Stats.MinHP < 3f, 1200));
        // A further 0.25 s lets all three ground hits exist before they are measured.
        EngineHost.StepSeconds(0.25f);
        var _live = Object.FindObjectOfType<Enemy_EvilKnight>();
        Vector3 _toPlayer = (_player.transform.position - _live.transform.position).normalized;
        // A dot product of at least 0.9 means the knight faces within about 26 degrees of the
        // player.
        Assert.True(Vector3.Dot(_live.transform.forward, _toPlayer) >= 0.9f);
        var _hits = Object.FindObjectsOfType<DamageVolume>().Select(v => Vector3.Distance(v.transform.position, _live.transform.position)).OrderBy(d => d);
        // The three damage volumes are the only ones in the scene. Rounded to two decimals, they
        // sit 1, 2 and 3 units from the knight.
        Assert.Equal(new[] { 1f, 2f, 3f }, _hits.Select(d => (float)System.Math.Round(d, 2)));
        // The first hit leaves the player invulnerable through the other two.
        Assert.Equal(2f, _player.Stats.MinHP);
        Assert.Equal("Attack2", _live.GetComponentInChildren<Animator>().lastState);
    }

    [Fact]
    public void BossJumpSlamsAndBelowHalfHPHidesBehindFourMinions()
    {
        var (_player, _spawner) = Arena(new Vector3(6, 0, 0));
        _spawner.SpawnEnemy(Enemy("Boss_OneEye"), () => { });

        Assert.True(EngineHost.StepUntil(() => _player.Stats.MinHP < 3f, 1200));
        var _live = Object.FindObjectOfType<Enemy_Boss_OneEye>();
        Stats _stats = _live.GetComponent<Stats>();
        // The slam costs 0.5 HP, and the animator must have played exactly JumpUp and then
        // JumpDown.
        Assert.Equal(2.5f, _player.Stats.MinHP);
        Assert.Equal(new[] { "JumpUp", "JumpDown" }, _live.GetComponentInChildren<Animator>().statesPlayed);
        EngineHost.StepSeconds(1f);
        // Pushed two units straight away from where the boss landed.
        Assert.Equal(2f, Vector3.Distance(_player.transform.position, _live.transform.position), 0);
        _player.Stats.SetInvulnerable(0f, true);

        // The 6 damage takes the boss below half HP. The 2.5 s that follow let it summon its
        // minions.
        Hit(_live.transform.position, 6f, _player);
        EngineHost.StepSeconds(2.5f);
        var _minions = Object.FindObjectsOfType<Enemy_Skully>();
        Assert.Equal(4, _minions.Length);
        Hit(_live.transform.position, 1f, _player);
        // While the four minions live, this 1-point hit is expected to leave the boss at 4 HP.
        Assert.Equal(4f, _stats.MinHP);

        foreach (var _minion in _minions) Hit(_minion.transform.position, 6f, _player);
        EngineHost.StepSeconds(1.5f);
        // Killing all four minions ends the boss's invulnerability, so the next 1-point hit takes
        // it from 4 to 3.
        Assert.False(_stats.IsInvulnerable);
        Hit(_live.transform.position, 1f, _player);
        Assert.Equal(3f, _stats.MinHP);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ShippedEnemiesDropCoinsAndOrbsByChanceWhenTheyDie()
    {
        var (_player, _) = Arena(Vector3.zero);
        // Spawns 20 of each of the four enemies (80 in all) in a row at z 30, well away from the
        // player.
        var _enemies = new[] { "Skully", "DemonSkull", "EvilKnight", "Boss_OneEye" }
            .SelectMany(n => Enumerable.Range(0, 20).Select(i => Object.Instantiate(Enemy(n), new Vector3(i, 0, 30), Quaternion.identity))).ToList();
        // One step lets the new enemies start up before they take damage.
        EngineHost.Step();
        foreach (EnemyBase _enemy in _enemies) _enemy.GetComponent<Stats>().Damage(100f, _enemy.transform.position, _player.gameObject);
        EngineHost.StepSeconds(0.5f);
        // Some of the 80 drop coins, fewer drop orbs, and some drop nothing.
        int _coins = Object.FindObjectsOfType<Coin>().Length, _orbs = Object.FindObjectsOfType<ExperienceOrb>().Length;
        // At least one orb, and at least one more coin than orbs. The upper bound of 159 only
        // rules out every one of the 80 dropping both a coin and an orb.
        Assert.InRange(_orbs, 1, _coins - 1);
        Assert.InRange(_coins + _orbs, 1, 159);
        Assert.Empty(EngineHost.Exceptions);
    }
}
