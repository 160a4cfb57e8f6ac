/*
 * On death, enables tonemapping color grading on the manager's Unity camera and eases it toward a
 * desaturated look with doubled gain and halved value.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.CinematicEffects;

public class Player_CameraDeathEffect : MonoBehaviour, IDamageable
{
    [SerializeField] private TonemappingColorGrading grading = default;
    private void Start()
    {
        grading = CameraManager.Instance.unityCamera.GetComponent<TonemappingColorGrading>();
    }
    #region Health Callbacks
    public void OnDamaged(DamageInfo _damageInfo)
    {

    }

    private IEnumerator EaseColorGrading()
    {
        float t = 0f;
        TonemappingColorGrading.ColorGradingSettings settings = grading.colorGrading;
        while (t < 1f)
        {
            // SmoothStep eases both ends, so the change starts and finishes slowly.
            settings.basics.saturation = (Mathf.Lerp(1, 0, Easing.SmoothStep(t)));
            settings.basics.gain = (Mathf.Lerp(1, 2, Easing.SmoothStep(t)));
            settings.basics.value = (Mathf.Lerp(1, 0.5f, Easing.SmoothStep(t)));
            yield return null;
            // At 0.55 per second the ease lasts about 1.8 s; the changed settings are assigned
            // back to the grading each frame.
            t += Time.deltaTime * 0.55f;
            grading.colorGrading = settings;
        }
    }

    public void OnDeath()
    {
        grading.enabled = true;
        StartCoroutine(EaseColorGrading());
    }
    #endregion
}
