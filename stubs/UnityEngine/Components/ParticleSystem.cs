// Stand-in for UnityEngine.ParticleSystem (engine): no particles; Play is recorded.
namespace UnityEngine
{
    // Unity's ParticleSystem is a Component; Play(true) also plays the particle systems below it.
    public class ParticleSystem : Component
    {
        [System.NonSerialized] public int playCount;     // stand-in record: times Play reached this system

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) ps.playCount++;
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
