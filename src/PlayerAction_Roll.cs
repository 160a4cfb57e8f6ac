using System.Collections;
using UnityEngine;

/// <summary>
/// A dodge: moves the player a distance over a time along the input (a roll) or straight back
/// from its facing (a jump back), optionally invulnerable, playing an animator state.
/// </summary>
[CreateAssetMenu(fileName = "Action_Roll", menuName = "Masked/Player Actions/Roll")]
public class PlayerAction_Roll : PlayerActionBase
{
    [SerializeField, Tooltip("Animator state of the character played by the dodge.")]
    private string animatorState = "Roll";
    [SerializeField]
    private float animatorFade = 0.05f;
    [SerializeField, Tooltip("Units moved; 0 uses Config.playerRollDistance.")]
    private float distance = 0f;
    [SerializeField, Tooltip("Seconds the move takes; 0 takes distance / the player's RollSpeed.")]
    private float duration = 0f;
    [SerializeField, Tooltip("Moves away from the facing (jump back) instead of along the input.")]
    private bool backwards = false;
    [SerializeField, Tooltip("The player takes no damage while it moves.")]
    private bool invulnerable = true;
    [SerializeField, Tooltip("Seconds after the move before the action ends.")]
    private float recoveryTime = 0.05f;

    public override void Execute(Player _player, Vector3 _direction, System.Action _onDone)
    {
        _player.StartCoroutine(RollCoroutine(_player, _direction, _onDone));
    }

    private IEnumerator RollCoroutine(Player _player, Vector3 _direction, System.Action _onDone)
    {
        float rollDistance = distance > 0f ? distance : AppBase.Config.playerRollDistance;
        float rollTime = duration;
        if (rollTime <= 0f)
        {
            float rollSpeed = _player.Stats.RollSpeed;
            rollTime = rollSpeed > 0f ? rollDistance / rollSpeed : 0.3f;
        }

        Vector3 moveDirection;
        if (backwards)
        {
            // A jump back keeps the facing and moves away from it.
            moveDirection = -GroundDirection(_player, Vector3.zero);
        }
        else
        {
            moveDirection = GroundDirection(_player, _direction);
            FaceDirection(_player, moveDirection);
        }

        // A longer invulnerability already running (after a hit) is not cut short.
        if (invulnerable && !_player.Stats.IsInvulnerable)
        {
            _player.Stats.SetInvulnerable(rollTime, true);
        }

        if (_player.Animator != null && !string.IsNullOrEmpty(animatorState))
        {
            _player.Animator.CrossFade(animatorState, animatorFade);
        }

        CharacterController controller = _player.GetCharacterController();
        float time = 0f;
        while (time < rollTime)
        {
            yield return null;
            float step = Mathf.Min(Time.deltaTime, rollTime - time);
            time += step;

            if (controller != null && rollTime > 0f)
            {
                controller.Move(moveDirection * rollDistance * (step / rollTime));
            }
        }

        if (recoveryTime > 0f)
        {
            yield return new WaitForSeconds(recoveryTime);
        }

        _onDone?.Invoke();
    }
}
