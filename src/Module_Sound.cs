/*
 * Routes game audio through five AudioSources on one persistent object, one per mixer group:
 * player, a second player group, environment, enemy and looping music. The same object carries the
 * AudioListener. Play methods ignore null clips and set pitch, and for the player source also
 * volume, before each one-shot. These settings stay on the shared source.
 */
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;

[CreateAssetMenu(fileName = "Module Sound", menuName = "Masked/Modules/Sound")]
[System.Serializable]
public class Module_Sound : AppModule
{
    [SerializeField]
    private AudioMixerGroup playerMixer;
    private AudioSource playerSource = null;

    [SerializeField]
    private AudioMixerGroup playerMinimalMixer;
    private AudioSource playerMinimalSource = null;

    [SerializeField]
    private AudioMixerGroup environmentMixer;
    private AudioSource environmentSource = null;

    [SerializeField]
    private AudioMixerGroup enemyMixer;
    private AudioSource enemySource = null;

    [SerializeField]
    private AudioMixerGroup musicMixer;
    private AudioSource musicSource = null;

    private GameObject soundObject = null;

    protected override void OnModuleInitialized()
    {
        // Skips outside play mode, so no GameObject is created while editing.
        if (!Application.isPlaying)
            return;

        CreateSoundObject();
    }

    private void CreateSoundObject()
    {
        soundObject = new GameObject();
        soundObject.AddComponent<AudioListener>();

        playerSource = soundObject.AddComponent<AudioSource>();
        playerSource.outputAudioMixerGroup = playerMixer;

        playerMinimalSource = soundObject.AddComponent<AudioSource>();
        playerMinimalSource.outputAudioMixerGroup = playerMinimalMixer;

        environmentSource = soundObject.AddComponent<AudioSource>();
        environmentSource.outputAudioMixerGroup = environmentMixer;

        enemySource = soundObject.AddComponent<AudioSource>();
        enemySource.outputAudioMixerGroup = enemyMixer;

        musicSource = soundObject.AddComponent<AudioSource>();
        musicSource.outputAudioMixerGroup = musicMixer;
        musicSource.loop = true;

        // Kept across scene loads, so the sources and listener last for the whole session.
        GameObject.DontDestroyOnLoad(soundObject.gameObject);
    }

    public void PlayEnemySound(AudioClip _clip, float _pitch = 1.0f)
    {
        if (_clip != null)
        {
            // Pitch belongs to the shared source, so changing it also affects one-shots still
            // playing on it.
            enemySource.pitch = _pitch;
            enemySource.PlayOneShot(_clip);
        }
    }
    public void PlayEnvSound(AudioClip _clip, float _pitch = 1.0f)
    {
        if (_clip != null)
        {
            environmentSource.pitch = _pitch;
            environmentSource.PlayOneShot(_clip);
        }
    }

    /// <summary>
    /// A call with only a clip binds here, because C# prefers the overload that needs no default
    /// arguments.
    /// </summary>
    public void PlayEnvSound(AudioClip _clip)
    {
        if (_clip != null)
        {
            environmentSource.pitch = 1.0f;
            environmentSource.PlayOneShot(_clip);
        }
    }

    public void PlayPlayerSound(AudioClip _clip, float _pitch = 1.0f, float _volume = 1.0f)
    {
        if (_clip != null)
        {
            playerSource.volume = _volume;
            playerSource.pitch = _pitch;
            playerSource.PlayOneShot(_clip);
        }
    }

    public void PlayPlayerSoundMinimal(AudioClip _clip, float _pitch = 1.0f)
    {
        if (_clip != null)
        {
            playerMinimalSource.pitch = _pitch;
            playerMinimalSource.PlayOneShot(_clip);
        }
    }

    /// <summary>
    /// Repeating the current clip does nothing, so the track keeps playing. Starting from no clip
    /// fades in from 0 over 3 seconds, while switching tracks cuts in at the current volume.
    /// </summary>
    public void PlayMusic(AudioClip _clip)
    {
        if (_clip != null && musicSource.clip != _clip)
        {
            if (musicSource.clip == null)
            {
                musicSource.volume = 0f;
                musicSource.DOFade(1, 3f);
            }

            musicSource.clip = _clip;
            musicSource.Play();
        }
    }

    /// <summary>
    /// Clearing the clip makes the next PlayMusic fade in again.
    /// </summary>
    public void StopMusic()
    {
        musicSource.Stop();
        musicSource.clip = null;
    }
}
