// Stand-in for DynamicBone (bone-chain jiggle physics, game-modified copy): keeps the parameters that the game sets; no bones move.
using UnityEngine;

public class DynamicBone : MonoBehaviour {
	public float m_Damping;
	public float m_Elasticity;

	// The chain's blend weight; with no bones it changes nothing.
	public void SetWeight(float w) {
	}

	// Would copy the parameters onto the chain's particles; the stand-in has no particles.
	public void UpdateParameters() {
	}

	public void UpdateDampening(float damping) {
		m_Damping = damping;
		UpdateParameters();
	}
}
