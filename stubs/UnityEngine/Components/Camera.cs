// Stand-in for UnityEngine.Camera, Light, Screen, Resolution and QualitySettings (engine): nothing renders; settings are kept and Camera projects points.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_Aspect;   // 0: follows the screen

        // The first enabled camera on an active object tagged MainCamera, else the first such camera; null when none.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in Object.FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        // Width over height: the screen's unless set.
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; set => m_Aspect = value; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // Plain perspective projection over the whole screen: x, y in pixels from the bottom left, z the depth in world units along the view.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tanHalf = (float)Math.Tan(m_FieldOfView * 0.5f * Math.PI / 180.0);
            float z = Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
            float x = (0.5f + p.x / (2f * z * tanHalf * aspect)) * pixelWidth;
            float y = (0.5f + p.y / (2f * z * tanHalf)) * pixelHeight;
            return new Vector3(x, y, p.z);
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private float m_Range = 10f;
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float range { get => m_Range; set => m_Range = value; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    // A 1920 x 1080 display; SetResolution changes width and height (the display's currentResolution stays).
    public static class Screen
    {
        static Screen() { EngineHost.OnReset += Reset; }
        static void Reset() { width = 1920; height = 1080; sleepTimeout = -2; }

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static int sleepTimeout { get; set; } = -2;   // SleepTimeout.SystemSetting; -1 is NeverSleep
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height;
        }
    }

    public static class QualitySettings
    {
        static QualitySettings() { EngineHost.OnReset += () => { masterTextureLimit = 0; antiAliasing = 0; }; }
        public static int masterTextureLimit { get; set; }
        public static int antiAliasing { get; set; }
    }
}
