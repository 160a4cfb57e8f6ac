/*
 * Raises and lowers spikes on a sine cycle shifted by timeOffset. The cycle runs through
 * animationCurve to a local height between -60 and 0. The damage volume is enabled only while the
 * cycle value is inside damageEnableTime. Switching the trap off stops the cycle, disables damage
 * and tweens the spikes down over two seconds.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class Trap_Spikes : TrapBase
{
    [SerializeField] private GameObject spikes;
    [SerializeField] private DamageVolume damageVolume;
    [SerializeField] private float speed;
    [SerializeField] private float timeOffset;

    private Vector2 minMaxHeight = new Vector2(0, -60);

    [SerializeField] private AnimationCurve animationCurve = new AnimationCurve();
    [SerializeField, MinMaxSlider(0, 1)] private Vector2 damageEnableTime = Vector2.zero;
    
    private void Update()
    {
        var upDown = Mathf.Sin((Time.time - timeOffset) * speed) * 0.5f + 0.5f;
        var yPos = Mathf.Lerp(minMaxHeight.y, minMaxHeight.x, animationCurve.Evaluate(upDown));

        spikes.transform.localPosition = new Vector3(50, yPos, -50);
        
        // Both bounds are strict, so with damageEnableTime (0.7, 1) damage is live only near the
        // top of the cycle, and the default (0, 0) never enables it.
        damageVolume.gameObject.SetActive(upDown > damageEnableTime.x && upDown < damageEnableTime.y);
    }
    
    public override void OnToggleTrap(bool _toggle)
    {
        if (!_toggle)
        {
            enabled = false;
            damageVolume.gameObject.SetActive(false);
            spikes.transform.DOLocalMoveY(minMaxHeight.y, 2);
            return;
        }

        enabled = true;
    }
}
