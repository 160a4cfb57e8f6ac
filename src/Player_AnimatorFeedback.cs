/*
 * Plays player sounds: each footstep call draws a random clip from stepSounds when one is
 * assigned, and Roll plays a random clip from Assets.playerRolls.
 */
using UnityEngine;

public class Player_AnimatorFeedback : AppBase
{
    [SerializeField]
    private ParticleSystem leftFeetDust;
    [SerializeField]
    private ParticleSystem rightFeetDust;

    [SerializeField]
    private SoundCollection stepSounds;

    public void StepLeft()
    {
        StepSound();
    }
    public void StepRight()
    {

        StepSound();
    }


    private void StepSound()
    {
        // Without an assigned collection, steps play no sound.
        if (stepSounds != null)
        {
            this.GetModule<Module_Sound>().PlayPlayerSoundMinimal(stepSounds.GetRandomSound(), Random.Range(0.95f, 1.05f));
        }
    }

    public void Roll()
    {
        this.GetModule<Module_Sound>().PlayPlayerSound(Assets.playerRolls[Random.Range(0, Assets.playerRolls.Length)]);
    }
}
