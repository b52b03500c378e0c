// Stand-in for RootMotion.FinalIK (inverse kinematics components): the components keep their solvers' targets and weights; no bones are solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK {
	[Serializable]
	public class IKSolver {
		public float IKPositionWeight = 1f;
		public Vector3 IKPosition;
	}

	[Serializable]
	public class IKSolverHeuristic : IKSolver {
		public Transform target;
	}

	[Serializable]
	public class IKSolverAim : IKSolverHeuristic {
	}

	[Serializable]
	public class IKSolverCCD : IKSolverHeuristic {
	}

	[Serializable]
	public class IKSolverTrigonometric : IKSolver {
		public Transform target;
		public float IKRotationWeight = 1f;
	}

	[Serializable]
	public class IKSolverLimb : IKSolverTrigonometric {
	}

	[Serializable]
	public class IKSolverLookAt : IKSolver {
		public Transform target;
		public float bodyWeight = 0.5f;
		public float headWeight = 0.5f;
		public float eyesWeight = 1f;
		public float clampWeight = 0.5f;
		public float clampWeightHead = 0.5f;
		public float clampWeightEyes = 0.5f;

		public void SetLookAtWeight(float weight) {
			IKPositionWeight = Mathf.Clamp01(weight);
		}

		public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight, float clampWeightHead, float clampWeightEyes) {
			IKPositionWeight = Mathf.Clamp01(weight);
			this.bodyWeight = Mathf.Clamp01(bodyWeight);
			this.headWeight = Mathf.Clamp01(headWeight);
			this.eyesWeight = Mathf.Clamp01(eyesWeight);
			this.clampWeight = Mathf.Clamp01(clampWeight);
			this.clampWeightHead = Mathf.Clamp01(clampWeightHead);
			this.clampWeightEyes = Mathf.Clamp01(clampWeightEyes);
		}
	}

	[Serializable]
	public class BipedIKSolvers {
		public IKSolverLimb leftHand = new IKSolverLimb();
		public IKSolverLookAt lookAt = new IKSolverLookAt();
	}

	public abstract class IK : MonoBehaviour {
	}

	public class AimIK : IK {
		public IKSolverAim solver = new IKSolverAim();
	}

	public class CCDIK : IK {
		public IKSolverCCD solver = new IKSolverCCD();
	}

	public class LookAtIK : IK {
		public IKSolverLookAt solver = new IKSolverLookAt();
	}

	public class BipedIK : MonoBehaviour {
		public BipedIKSolvers solvers = new BipedIKSolvers();

		public void SetLookAtPosition(Vector3 lookAtPosition) {
			solvers.lookAt.IKPosition = lookAtPosition;
		}

		public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight, float clampWeightHead, float clampWeightEyes) {
			solvers.lookAt.SetLookAtWeight(weight, bodyWeight, headWeight, eyesWeight, clampWeight, clampWeightHead, clampWeightEyes);
		}
	}
}
