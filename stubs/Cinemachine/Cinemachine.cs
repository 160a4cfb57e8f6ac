// Stand-in for Cinemachine: virtual cameras, brain and pipeline components hold their settings as recorded fields; nothing is rendered or blended.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int m_Priority = 10;

        /// <summary>A pipeline component of this camera: on its own object first, else on a child (inactive ones too); null when absent.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T c = GetComponent<T>();
            return c != null ? c : GetComponentInChildren<T>(true);
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        // The brain places its camera in world space (as its world-space virtual cameras would), so
        // the camera keeps the world rotation it starts with even when a parent turns.
        Quaternion worldRotation;
        void Awake() => worldRotation = transform.rotation;
        void LateUpdate() => transform.rotation = worldRotation;
        public CameraState CurrentCameraState => new CameraState { FinalOrientation = worldRotation };
    }

    /// <summary>The pose the brain gives its camera.</summary>
    public struct CameraState
    {
        public Quaternion FinalOrientation;
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style { EaseInOut }
        public Style m_Style;
        public float m_Time;
        public CinemachineBlendDefinition(Style style, float time) { m_Style = style; m_Time = time; }
    }

    /// <summary>Base of the pipeline components a virtual camera carries.</summary>
    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public NoiseSettings m_Definition;
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);
    }

    public class CinemachineOrbitalTransposer : CinemachineTransposer
    {
        public AxisState m_XAxis;
        public AxisState.Recentering m_RecenterToTargetHeading = new AxisState.Recentering { m_enabled = true };
    }

    [Serializable]
    public struct AxisState
    {
        public float Value;

        [Serializable]
        public struct Recentering { public bool m_enabled; }
    }

    /// <summary>Noise profile asset: a named placeholder.</summary>
    public class NoiseSettings : UnityEngine.Object { }
}
