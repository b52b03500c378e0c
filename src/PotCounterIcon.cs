/*
 * Drives one indicator light whose glow fades up over one second after Unlock and back down after
 * Lock. The value is written through a property block on the renderer.
 */
using UnityEngine;

public class PotCounterIcon : MonoBehaviour
{
	public AnimationCurve curve;

	MeshRenderer mesh;
	bool unlocked;
	MaterialPropertyBlock _propBlock;
	float glowAmount;


	void Start ()
	{
		mesh = GetComponent<MeshRenderer> ();

		_propBlock = new MaterialPropertyBlock ();
	}

	public void Unlock (bool force = false)
	{
		// Both Unlock and Lock do nothing until Start has found the renderer.
		if (!unlocked && mesh) {
			unlocked = true;
			// force jumps straight to full glow and skips the sound.
			if (force) {
				glowAmount = 1f;
				setGlow(curve.Evaluate(glowAmount));
				return;
			}

			SoundEngine.Event ("PotDoorNode", gameObject);
		}
	}

	public void Lock ()
	{
		if (unlocked && mesh) {
			unlocked = false;
		}
	}

	void Update ()
	{
		if (unlocked) {
			// glowAmount moves one unit per second and is clamped to 0..1 before the curve is
			// sampled.
			if (glowAmount < 1f) {
				glowAmount += Time.deltaTime;
				if (glowAmount > 1f) {
					glowAmount = 1f;
				}
				setGlow (curve.Evaluate (glowAmount));
			}
		} else {
			if(glowAmount > 0f)
			{
				glowAmount -= Time.deltaTime;
				if(glowAmount < 0f)
				{
					glowAmount = 0f;
				}
				setGlow (curve.Evaluate (glowAmount));
			}
		}
	}

	void setGlow (float value)
	{
		mesh.GetPropertyBlock (_propBlock);
        
		// The curve value is scaled by 40, so 0.5 becomes 20.
		_propBlock.SetFloat ("_RespawnGlow", value * 40f);
        
		mesh.SetPropertyBlock (_propBlock);
	}
}
