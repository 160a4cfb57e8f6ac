// Stand-in for UnityEngine.ParticleSystem (engine): no particles; Play/Stop/Clear/Emit are recorded.
namespace UnityEngine
{
    // Unity's ParticleSystem is a Component; Play(true) also plays the particle systems below it.
    public class ParticleSystem : Component
    {
        [System.NonSerialized] public int playCount;     // stand-in record: times Play reached this system
        [System.NonSerialized] public int emitted;       // stand-in record: particles asked for by Emit
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) { ps.isPlaying = true; ps.playCount++; }
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.isPlaying = false; }
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) => emitted += count;

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
