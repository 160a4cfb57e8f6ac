// Stand-in for UnityStandardAssets.CinematicEffects.TonemappingColorGrading: the colour grading settings are recorded; nothing is rendered.
using System;
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    /// <summary>
    /// This stub only stores the settings; the real component grades the rendered image.
    /// </summary>
    public class TonemappingColorGrading : MonoBehaviour
    {
        [Serializable]
        public struct BasicsSettings
        {
            public float saturation, gain, value;
        }

        [Serializable]
        public struct ColorGradingSettings
        {
            public BasicsSettings basics;
        }

        [SerializeField] private ColorGradingSettings m_ColorGrading = new ColorGradingSettings
        {
            basics = new BasicsSettings { saturation = 1f, gain = 1f, value = 1f }
        };

        public ColorGradingSettings colorGrading
        {
            get => m_ColorGrading;
            set => m_ColorGrading = value;
        }
    }
}
