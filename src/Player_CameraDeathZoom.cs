/*
 * Keeps a virtual camera inactive until death, then activates it at priority 200 so it takes over
 * and slowly orbits its target.
 */
using Cinemachine;
using UnityEngine;

public class Player_CameraDeathZoom : MonoBehaviour, IDamageable
{
    private CinemachineVirtualCamera virtualCamera;
    private CinemachineOrbitalTransposer orbitalTransposer;

    private void Awake()
    {
        virtualCamera = gameObject.GetComponent<CinemachineVirtualCamera>();
        orbitalTransposer = virtualCamera.GetCinemachineComponent<CinemachineOrbitalTransposer>();
        gameObject.SetActive(false);
    }

    #region Health Callbacks
    public void OnDamaged(DamageInfo _damageInfo)
    {

    }

    public void OnDeath()
    {
        gameObject.SetActive(true);
        virtualCamera.m_Priority = 200;
        // Recentering is turned off so it does not pull the orbit back toward the target's
        // heading.
        orbitalTransposer.m_RecenterToTargetHeading.m_enabled = false;
    }

    public void Update()
    {
        // Runs only while the object is active, which happens after death, and turns the orbit 5
        // units per second.
        orbitalTransposer.m_XAxis.Value += Time.deltaTime * 5f;
    }
    #endregion
}
