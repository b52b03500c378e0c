// Stand-in for RootMotion.FinalIK (inverse kinematics components): the components keep their solvers' targets and weights; no bones are solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK {
	[Serializable]
	public class IKSolver {
		public float IKPositionWeight;
	}

	[Serializable]
	public class IKSolverHeuristic : IKSolver {
		public Transform target;
	}

	[Serializable]
	public class IKSolverLimb : IKSolver {
		public float IKRotationWeight;
	}

	[Serializable]
	public class IKSolverLookAt : IKSolver {
		public Transform target;
		public float bodyWeight;

		public void SetLookAtWeight(float weight) {
			IKPositionWeight = Mathf.Clamp01(weight);
		}
	}

	[Serializable]
	public class BipedIKSolvers {
		public IKSolverLimb leftHand = new IKSolverLimb();
		public IKSolverLookAt lookAt = new IKSolverLookAt();
	}

	public class AimIK : MonoBehaviour {
		public IKSolverHeuristic solver = new IKSolverHeuristic();
	}

	public class CCDIK : MonoBehaviour {
		public IKSolverHeuristic solver = new IKSolverHeuristic();
	}

	public class LookAtIK : MonoBehaviour {
		public IKSolverLookAt solver = new IKSolverLookAt();
	}

	public class BipedIK : MonoBehaviour {
		public BipedIKSolvers solvers = new BipedIKSolvers();

		// The point to look at; with no bones solved it changes nothing.
		public void SetLookAtPosition(Vector3 lookAtPosition) {
		}

		// Of the part weights only the body's is kept: it is the one the game reads back.
		public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight, float clampWeightHead, float clampWeightEyes) {
			solvers.lookAt.SetLookAtWeight(weight);
			solvers.lookAt.bodyWeight = Mathf.Clamp01(bodyWeight);
		}
	}
}
