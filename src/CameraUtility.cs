using UnityEngine;

/// <summary>
/// Camera helpers for input handling.
/// </summary>
public static class CameraUtility
{
    /// <summary>
    /// Turns stick axes (x right, z up) into a world direction on the ground plane relative to the
    /// main camera's facing; without a camera the axes are returned unchanged.
    /// </summary>
    public static Vector3 AxisToRelative(Vector3 _axis)
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return _axis;
        }

        // A Cinemachine brain places the camera in world space, so its pose counts, not a parent's turn.
        Cinemachine.CinemachineBrain brain = camera.GetComponent<Cinemachine.CinemachineBrain>();
        Quaternion rotation = brain != null ? brain.CurrentCameraState.FinalOrientation : camera.transform.rotation;
        Vector3 forward = rotation * Vector3.forward;
        forward.y = 0f;
        Vector3 right = rotation * Vector3.right;
        right.y = 0f;

        // Looking straight down leaves no forward on the ground plane; up then stands in for it.
        if (forward.sqrMagnitude < 0.0001f)
        {
            forward = rotation * Vector3.up;
            forward.y = 0f;
        }

        forward.Normalize();
        right.Normalize();

        return right * _axis.x + forward * _axis.z;
    }
}
