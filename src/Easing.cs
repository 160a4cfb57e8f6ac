using UnityEngine;

/// <summary>
/// Easing curves over a 0..1 progress value.
/// </summary>
public static class Easing
{
    /// <summary>
    /// Smooth start and end (3t² - 2t³); the input is clamped to 0..1.
    /// </summary>
    public static float SmoothStep(float _t)
    {
        _t = Mathf.Clamp01(_t);
        return _t * _t * (3f - 2f * _t);
    }
}
