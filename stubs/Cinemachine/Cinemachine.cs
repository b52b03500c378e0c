// Stand-in for Cinemachine (virtual cameras): the cameras keep their priority, look-at target and lens; no camera blending or pipeline runs.
using UnityEngine;

namespace Cinemachine {
	public struct LensSettings {
		public float FieldOfView;
	}

	// The camera result one pipeline stage hands to the next.
	public struct CameraState {
		public Vector3 ReferenceLookAt { get; set; }
		public Vector3 PositionCorrection { get; set; }
		public Quaternion FinalOrientation { get; set; }
	}

	public sealed class CinemachineCore {
		public enum Stage { Aim }
	}

	public abstract class CinemachineVirtualCameraBase : MonoBehaviour {
		public int Priority { get; set; }
	}

	public class CinemachineVirtualCamera : CinemachineVirtualCameraBase {
		public LensSettings m_Lens;
		public Transform LookAt { get; set; }
	}

	public class CinemachineBrain : MonoBehaviour {
	}

	// Adds a step to a virtual camera's pipeline; the game's extensions override the callback.
	public abstract class CinemachineExtension : MonoBehaviour {
		protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);
	}
}

// Imported by the game, nothing used; the internal marker makes the namespace exist in the library.
namespace Cinemachine.PostFX { internal static class NamespaceMarker { } }
