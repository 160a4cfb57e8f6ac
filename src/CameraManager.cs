/*
 * Keeps one scene-wide manager for the Cinemachine camera rig. Awake claims the static instance,
 * finds the Unity camera under the same root and caches the main virtual camera's noise component,
 * and Start subscribes to the game-settings module. A hit shake cuts to a higher-priority hit
 * camera placed at the main camera's position, holds it for a given time and then blends back. The
 * damage and death callbacks change the brain's default blend time, and the FPS setting toggles an
 * on-screen counter.
 */
using Cinemachine;
using UnityEngine;

public class CameraManager : AppBase, IDamageable, IListenToSettings
{
    private static CameraManager instance;

    private CinemachineBasicMultiChannelPerlin multiChannelPerlin;

    [SerializeField] private CinemachineVirtualCamera mainCamera;
    [SerializeField] private CinemachineVirtualCamera hitCamera;

    [SerializeField] private CinemachineBrain brain;

    public Camera unityCamera;

    private Module_GameSettings moduleSettings;

    [SerializeField] UnityEngine.UI.RawImage drawRenderTexture;
    [SerializeField] GameObject fpsDisplayer;

    private float baseAspectRatio;

    #region Unity Callbacks
    public static CameraManager Instance
    {
        get { return instance; }
        // Once an instance exists, assignments are ignored, so the first registered manager stays
        // in place.
        set
        {
            if (instance == null)
            {
                instance = value;
            }
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second manager destroys its own object, so Instance keeps pointing at the first
            // one.
            Destroy(gameObject);
        }

        // The search starts at the hierarchy root, so the Camera can sit on a sibling branch and
        // not only under this object.
        unityCamera = transform.root.GetComponentInChildren<Camera>();

        if (mainCamera != null)
        {
            multiChannelPerlin = mainCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        }
        baseAspectRatio = unityCamera.aspect;
        moduleSettings = GetModule<Module_GameSettings>();
    }

    private void Start()
    {
        moduleSettings.AddListener(this);
        moduleSettings.RequestUpdate(this);
    }
    #endregion

    #region Internal Methods

    public void ApplyHitShake(float _seconds)
    {
        StartCoroutine(ApplyHitShakeCoroutine(_seconds));
    }

    private System.Collections.IEnumerator ApplyHitShakeCoroutine(float _seconds)
    {
        // Priority 200 makes the brain pick the hit camera, and the zero blend time makes the
        // switch a hard cut.
        hitCamera.m_Priority = 200;
        hitCamera.transform.position = mainCamera.gameObject.transform.position;
        SetBlendTimeInstant(true);

        yield return new WaitForSeconds(_seconds);

        // The 0.3 s blend is restored before the priority drops to 0, so the return to the main
        // camera is a smooth blend.
        SetBlendTimeInstant(false);
        hitCamera.m_Priority = 0;
    }

    private void SetNoiseChannel(Resources_Config.CameraShakeSettings _settings)
    {
        multiChannelPerlin.m_AmplitudeGain = _settings.amplitudeGain;
        multiChannelPerlin.m_FrequencyGain = _settings.frequencyGain;
        multiChannelPerlin.m_Definition = _settings.noiseSettings;
    }

    public void SetBlendTimeInstant(bool _set)
    {
        if (_set)
        {
            brain.m_DefaultBlend.m_Time = 0.0f;
        }
        else
        {
            brain.m_DefaultBlend.m_Time = 0.3f;
        }
    }

    #endregion

    #region Health Callbacks
    public void OnDamaged(DamageInfo _damageInfo)
    {
        if (_damageInfo.MinHP > 0f)
        {
            brain.m_DefaultBlend.m_Time = 0.3f;
        }
    }

    public void OnDeath()
    {
        // Stopping coroutines keeps a pending hit shake from later resetting the blend to 0.3 s
        // over the 3 s death blend.
        StopAllCoroutines();
        brain.m_DefaultBlend.m_Time = 3f;
    }
    #endregion

    #region Setting Callbacks
    public void OnTextureResolutionChanged(int _option)
    {
    }

    public void OnAntiAliasingChanged(int _option)
    {
    }

    public void OnScreenResolutionChanged(int _resolution)
    {
    }

    public void OnShowFPS(bool _set)
    {
        fpsDisplayer.gameObject.SetActive(_set);
    }
    #endregion
}
