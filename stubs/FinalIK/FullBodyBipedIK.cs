// Stand-in for RootMotion.FinalIK's FullBodyBipedIK: the solver's weights and effectors are recorded fields; no IK is solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class FullBodyBipedIK : MonoBehaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }

    [Serializable]
    public class IKSolverFullBodyBiped
    {
        public float IKPositionWeight = 1f;
        public IKEffector leftHandEffector = new IKEffector();
    }

    [Serializable]
    public class IKEffector
    {
        public Transform target;
        public float positionWeight;
        public float rotationWeight;
    }
}
