// Stand-in for Cinemachine (virtual cameras): the cameras keep their priority, targets and lens; no camera blending or pipeline runs.
using UnityEngine;

namespace Cinemachine {
	public struct LensSettings {
		public float FieldOfView;
		public float OrthographicSize;
		public float NearClipPlane;
		public float FarClipPlane;
		public float Dutch;

		public static LensSettings Default => new LensSettings { FieldOfView = 40f, OrthographicSize = 10f, NearClipPlane = 0.1f, FarClipPlane = 5000f };
	}

	// The camera result one pipeline stage hands to the next.
	public struct CameraState {
		public LensSettings Lens;
		public Vector3 RawPosition;
		public Quaternion RawOrientation;
		public Vector3 ReferenceLookAt { get; set; }
		public Vector3 PositionCorrection { get; set; }
		public Quaternion OrientationCorrection { get; set; }

		public static CameraState Default => new CameraState { Lens = LensSettings.Default, RawOrientation = Quaternion.identity, OrientationCorrection = Quaternion.identity };

		public Quaternion FinalOrientation => RawOrientation * OrientationCorrection;
	}

	public sealed class CinemachineCore {
		public enum Stage { Body, Aim, Noise, Finalize }
	}

	public abstract class CinemachineVirtualCameraBase : MonoBehaviour {
		public int m_Priority = 10;

		public int Priority { get { return m_Priority; } set { m_Priority = value; } }
		public abstract Transform LookAt { get; set; }
		public abstract Transform Follow { get; set; }
	}

	public class CinemachineVirtualCamera : CinemachineVirtualCameraBase {
		public LensSettings m_Lens = LensSettings.Default;
		public Transform m_LookAt;
		public Transform m_Follow;

		public override Transform LookAt { get { return m_LookAt; } set { m_LookAt = value; } }
		public override Transform Follow { get { return m_Follow; } set { m_Follow = value; } }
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
