/*
 * Draws a two-point line between two world positions, puts the start and end particles at those
 * points, and deactivates the object after the given seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Beam : MonoBehaviour
{
    [SerializeField] private ParticleSystem beamStart;
    [SerializeField] private ParticleSystem beamEnd;

    [SerializeField] private LineRenderer beamLine;
    
    public void DrawBeam(float _time, Vector3 _start, Vector3 _end)
    {
        beamLine.SetPosition(0, _start);
        beamLine.SetPosition(1, _end);

        beamStart.transform.position = _start;
        beamEnd.transform.position = _end;

        // The object must be active here for Unity to start the coroutine, and each call starts
        // its own timer.
        StartCoroutine(HideAfterTime(_time));
    }

    IEnumerator HideAfterTime(float _time)
    {
        yield return new WaitForSeconds(_time);
        gameObject.SetActive(false);
    }
}
