/*
 * Marks the spot a ghost is pushed into. Its trigger gives Collect to the first GolemGhost that
 * enters and then ignores later entries. Its anim and end targets drive the ghost's movement. When
 * the ghost finishes, FullyCollected shows the keyhole and light, unlocks the key, flashes the
 * screen and enables the poof object. If the key is already unlocked, Start shows the keyhole and
 * light at once.
 */
using UnityEngine;

public class GolemGhostDestination : MonoBehaviour {

	public MeshRenderer keyhole;
	public GameObject poof;
	public Color flashColor;

	Light theLight;
	BaseKey key;
	bool unlocked;

	public Transform animTarget;
	public Transform endTarget;

	private void Start() {
		theLight = GetComponentInChildren<Light>();
		if (theLight) {
			theLight.gameObject.SetActive(false);
		}
		key = GetComponent<BaseKey>();
		if (key.IsUnlocked()) {
			unlocked = true;
			unlock();
		} else {
			keyhole.gameObject.SetActive(false);
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (!unlocked) {
			GolemGhost gg = other.GetComponent<GolemGhost>();
			if (gg) {
				gg.Collect(this);
				// Set on entry, not on completion, so no second ghost can be taken while the first
				// is still animating.
				unlocked = true;
			}
		}
	}

	void unlock() {
		keyhole.gameObject.SetActive(true);
		if (theLight) {
			theLight.gameObject.SetActive(true);
		}
	}

	public Vector3 GetTargetPosition() {
		return animTarget.position;
	}

	public Quaternion GetTargetRotation() {
		return animTarget.rotation;
	}

	public Vector3 GetFinalPosition() {
		return endTarget.position;
	}

	public void FullyCollected() {
		unlock();
		key.Unlock();

		ScreenFade.instance.SetColor(flashColor, false);
		ScreenFade.instance.FadeIn(0.2f, true, null);
		SoundEngine.Event("GraveyardGhostFlash", gameObject);

		if (poof) {
			poof.SetActive(true);
		}
	}

}
