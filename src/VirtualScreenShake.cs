/*
 * At the Aim stage, turns ScreenShake's latest offset into the camera's final orientation. It adds
 * that vector to both the look-at reference and the position correction, so camera and target
 * shift together.
 */
using Cinemachine;
using UnityEngine;

public class VirtualScreenShake : CinemachineExtension
{
    CinemachineVirtualCamera vCam;

    protected override void PostPipelineStageCallback(
		CinemachineVirtualCameraBase vcam,
		CinemachineCore.Stage stage,
		ref CameraState state,
		float deltaTime)
	{
		if (stage == CinemachineCore.Stage.Aim)
		{
            Vector3 applyOffset = state.FinalOrientation * ScreenShake.instance.GetOffset();
            state.ReferenceLookAt += applyOffset;
            state.PositionCorrection += applyOffset;
        }
    }

}
