// Stand-in for DynamicBone (bone-chain jiggle physics, game-modified copy): keeps its parameters and weight; no bones move.
using UnityEngine;

public class DynamicBone : MonoBehaviour {
	public Transform m_Root;
	public float m_Damping = 0.1f;
	public float m_Elasticity = 0.1f;
	public float m_Stiffness = 0.1f;
	public float m_Inert = 0f;
	public float m_Radius = 0f;

	float m_Weight = 1f;

	public void SetWeight(float w) {
		m_Weight = w;
	}

	public float GetWeight() => m_Weight;

	// Would copy the parameters onto the chain's particles; the stand-in has no particles.
	public void UpdateParameters() {
	}

	public void UpdateDampening(float damping) {
		m_Damping = damping;
		UpdateParameters();
	}
}
