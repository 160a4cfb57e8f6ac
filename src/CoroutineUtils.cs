using System.Collections;
using UnityEngine;

/// <summary>
/// Small coroutines to hand to StartCoroutine.
/// </summary>
public static class CoroutineUtils
{
    /// <summary>
    /// Waits the given (scaled) seconds, then runs _action.
    /// </summary>
    public static IEnumerator WaitForSeconds(System.Action _action, float _seconds)
    {
        yield return new WaitForSeconds(_seconds);
        _action?.Invoke();
    }
}
