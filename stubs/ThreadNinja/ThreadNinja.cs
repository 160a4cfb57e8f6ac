// Stand-in for Thread Ninja (CielaSpike): "async" coroutines run on the main thread; JumpBack/JumpToUnity are stepped over as no-wait markers.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        sealed class Marker { readonly string name; public Marker(string n) { name = n; } public override string ToString() => name; }

        /// <summary>Would move the routine to a worker thread; here it is skipped.</summary>
        public static readonly object JumpBack = new Marker("Ninja.JumpBack");
        /// <summary>Would move the routine back to the main thread; here it is skipped.</summary>
        public static readonly object JumpToUnity = new Marker("Ninja.JumpToUnity");

        internal static bool IsMarker(object o) => o is Marker;
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        /// <summary>Starts the routine as an ordinary coroutine of the behaviour, with the Ninja markers removed.</summary>
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine) =>
            behaviour.StartCoroutine(SkipMarkers(routine));

        static IEnumerator SkipMarkers(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (Ninja.IsMarker(routine.Current)) continue;
                yield return routine.Current;
            }
        }
    }
}
