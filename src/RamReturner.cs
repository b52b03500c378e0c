/*
 * When a Player stays in its trigger, asks targetRam to return forward or back. A successful
 * request sets onPlatform to 5 physics steps, during which glow rises toward 1. After that it
 * falls back to 0, and it drives the emission colour of every child MeshRenderer.
 */
using UnityEngine;

public class RamReturner : MonoBehaviour {

	public SlamBlock targetRam;
	public bool returnForward;
	public Color glowColor;
	public float maxGlowIntensity = 1f;

	private MeshRenderer[] renderers;
	private float glow;

	private int onPlatform;

	private void Start () {
		renderers = GetComponentsInChildren <MeshRenderer>();
	}

	private void OnTriggerStay (Collider other) {
		if (targetRam && other.CompareTag ("Player")) {
			bool reset = false;
			if (returnForward) {
				reset = targetRam.ReturnForward();
			} else {
				reset = targetRam.ReturnBack();
			}
			// OnTriggerStay keeps refreshing this for as long as the ram still accepts the
			// request.
			if (reset) onPlatform = 5;
		}
	}



	private void FixedUpdate () {
		if (onPlatform > 0) {
			onPlatform--;
			if (glow < 1f) glow += Time.fixedDeltaTime;
			if (glow > 1f) glow = 1f;
		} else {
			if (glow > 0f) glow -= Time.fixedDeltaTime;
			if (glow < 0f) glow = 0f;
		}
		updateMaterial();
	}

	private void updateMaterial () {
		for (int i=0; i<renderers.Length; i+=1) {
			// Example: glow 0.5 and maxGlowIntensity 1 give glowColor times 1.
			renderers[i].material.SetColor ("_EmissionColor", glowColor * glow * (1f + maxGlowIntensity));
		}
	}
}
