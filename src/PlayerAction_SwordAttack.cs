using System.Collections;
using UnityEngine;

/// <summary>
/// A sword swing (and, with a dash distance, the sword dash): aims at the best enemy in front,
/// shows the sword, plays swing sound and animations, lunges, spawns the damage volume, then
/// hides the sword again.
/// </summary>
[CreateAssetMenu(fileName = "Action_SwordAttack", menuName = "Masked/Player Actions/Sword Attack")]
public class PlayerAction_SwordAttack : PlayerActionBase
{
    public enum SwingClip
    {
        Attack,
        AttackSecondary,
        AttackStab
    }

    [SerializeField, Tooltip("Which of the weapon's clips the sword plays.")]
    private SwingClip swingClip = SwingClip.Attack;
    [SerializeField, Tooltip("Animator state of the character played by the swing.")]
    private string animatorState = "Attack";
    [SerializeField]
    private float animatorFade = 0.05f;
    [SerializeField, Tooltip("Turn towards the best enemy in front before swinging.")]
    private bool autoAim = true;
    [SerializeField, Tooltip("Boost towards the aim (or the walk input) given with Player.Charge.")]
    private float chargeDistance = 0.5f;
    [SerializeField, Tooltip("Distance moved forward over dashTime (the sword dash); 0 for none.")]
    private float dashDistance = 0f;
    [SerializeField]
    private float dashTime = 0.15f;
    [SerializeField, Tooltip("Seconds from the swing start to the damage volume, at attack speed 1.")]
    private float damageDelay = 0.1f;
    [SerializeField, Tooltip("Seconds from the damage to the end of the action, at attack speed 1.")]
    private float recoveryTime = 0.25f;
    [SerializeField]
    private bool hideSwordWhenDone = true;

    public override void Execute(Player _player, Vector3 _direction, System.Action _onDone)
    {
        // The coroutine runs on the player, so it ends with it; its first part runs at once.
        _player.StartCoroutine(AttackCoroutine(_player, _direction, _onDone));
    }

    private IEnumerator AttackCoroutine(Player _player, Vector3 _direction, System.Action _onDone)
    {
        // Attack speed is a rate: 2 swings twice as fast as 1.
        float attackSpeed = _player.Stats.AttackSpeed > 0f ? _player.Stats.AttackSpeed : 1f;

        Vector3 facing = GroundDirection(_player, _direction);
        if (autoAim && _player.AttemptAutoAim())
        {
            facing = FindAimDirection(_player, _direction, facing);
        }

        // Charge reads the player's last input, which AttemptAutoAim turned to the enemy, and must
        // run before FaceDirection clears that input.
        if (chargeDistance != 0f)
        {
            _player.Charge(chargeDistance);
        }

        FaceDirection(_player, facing);

        _player.ActivateSword(true);
        _player.ResetWeaponScale();
        PlaySwordClip(_player);
        _player.PlaySwordSound();

        if (_player.Animator != null && !string.IsNullOrEmpty(animatorState))
        {
            _player.Animator.CrossFade(animatorState, animatorFade);
        }

        float delay = damageDelay / attackSpeed;
        bool dashing = dashDistance > 0f && dashTime > 0f;
        bool damageDone = false;
        float time = 0f;

        if (delay <= 0f)
        {
            _player.SpawnWeaponDamage();
            damageDone = true;
        }

        while (!damageDone || (dashing && time < dashTime))
        {
            yield return null;
            float step = Time.deltaTime;

            if (dashing && time < dashTime)
            {
                float part = Mathf.Min(step, dashTime - time) / dashTime;
                _player.GetCharacterController().Move(facing * dashDistance * part);
            }

            time += step;

            if (!damageDone && time >= delay)
            {
                _player.SpawnWeaponDamage();
                damageDone = true;
            }
        }

        yield return new WaitForSeconds(recoveryTime / attackSpeed);

        if (hideSwordWhenDone)
        {
            _player.ActivateSword(false);
        }

        _onDone?.Invoke();
    }

    /// <summary>
    /// Plays the weapon's chosen clip on the sword; the Assets swing clips stand in when the
    /// weapon has none.
    /// </summary>
    private void PlaySwordClip(Player _player)
    {
        Animation swordAnimation = _player.SwordAnimation;
        if (swordAnimation == null)
        {
            return;
        }

        Weapon_Data weaponData = _player.WeaponData;
        AnimationClip clip = null;

        switch (swingClip)
        {
            case SwingClip.Attack:
                clip = weaponData != null && weaponData.WeaponAttack != null ? weaponData.WeaponAttack : AppBase.Assets.swordSwingNormal;
                break;
            case SwingClip.AttackSecondary:
                clip = weaponData != null && weaponData.WeaponAttackSecondary != null ? weaponData.WeaponAttackSecondary : AppBase.Assets.swordSwingSecond;
                break;
            case SwingClip.AttackStab:
                clip = weaponData != null && weaponData.WeaponAttackStab != null ? weaponData.WeaponAttackStab : AppBase.Assets.swordSwingStab;
                break;
        }

        if (clip == null)
        {
            return;
        }

        swordAnimation.Stop();
        swordAnimation.clip = clip;
        swordAnimation.Play();
    }

    /// <summary>
    /// The direction AttemptAutoAim chose, found the same way: the active enemy within a 1-unit
    /// radius lying best along the input (the first one when there is no input), flattened.
    /// </summary>
    private static Vector3 FindAimDirection(Player _player, Vector3 _input, Vector3 _fallback)
    {
        Vector3 position = _player.transform.position;
        RaycastHit[] hits = Physics.SphereCastAll(position, 1f, position, 0f, AppBase.Config.enemyMask);

        int bestOption = -1;
        float bestMark = float.NegativeInfinity;
        for (int i = 0; i < hits.Length; i++)
        {
            Transform target = hits[i].transform;
            if (!target.gameObject.activeSelf || target.tag != "Enemy")
            {
                continue;
            }

            float mark = Vector3.Dot((target.position - position).normalized, _input);
            if (mark < 0f)
            {
                continue;
            }

            if (bestOption == -1 || mark > bestMark)
            {
                bestMark = mark;
                bestOption = i;
            }
        }

        if (bestOption == -1)
        {
            return _fallback;
        }

        return GroundDirection(_player, hits[bestOption].transform.position - position);
    }
}
