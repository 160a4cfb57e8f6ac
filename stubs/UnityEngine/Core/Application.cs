// Stand-in for UnityEngine.Application (engine): a playing, non-editor player; settings are only stored.
namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        internal static void Reset() { targetFrameRate = -1; }
    }
}
