/*
 * Moves the platform between point1 and point2 when its lock is unlocked, and back again when it
 * is locked. tween runs between 0 and 1 over maxTime seconds and is shaped by curve. Each Update
 * also writes a _Glow value to the meshes, built from tween and a fast-moving glow level.
 * bottomPart follows the platform but is clamped to at most maxBotDistance above its start height.
 * Crossing that limit starts a short shakeTween pause, which FixedUpdate counts down.
 */
using UnityEngine;

public class RaisingPlatform : BaseLock {
	public Transform point1, point2;
	public float maxTime;
	private float tween;
	public AnimationCurve curve;
	private Vector3 p1, p2;

	public Transform bottomPart;
	private Vector3 bottomStartPos;
	private bool above;
	public float maxBotDistance = 2f;
	public float stickTime = 0.1f;
	private float shakeTween = 0f;

	public MeshRenderer[] meshes;
	private MaterialPropertyBlock _propBlock;
	public float maxGlow;
	private float glow;
	public bool invertGlowDirection;

	public string moveUpSound;
	public string moveDownSound;

	protected override void Start () {
		base.Start();
		p1 = point1.position;
		p2 = point2.position;
		if (bottomPart) {
			bottomStartPos = bottomPart.position;
		}
		_propBlock = new MaterialPropertyBlock();

		// With invertLock the platform starts at the point2 end.
		if (invertLock) {
			tween = 1f;
		}


	}

	private void updateGlow (float value) {
		for (int i=0; i<meshes.Length; i++) {
			// Each renderer's existing block is read before writing, so other properties already
			// set on it are kept.
			meshes[i].GetPropertyBlock(_propBlock);
			_propBlock.SetFloat ("_Glow", value);
			meshes[i].SetPropertyBlock(_propBlock);
		}
	}

	protected override void Update () {
		base.Update();

		if (IsUnlocked()) {
			if (tween <= 0f) {
				// Plays while the platform is unlocked but still at the bottom end, which is when
				// upward movement begins.
				SoundEngine.Event (moveUpSound, gameObject);
			}
			// Movement is frozen while shakeTween is counting down.
			if (tween < 1 && shakeTween <= 0f) {
				tween += Time.deltaTime / maxTime;
			}
			if (tween > 1) tween = 1;
		} else {
			if (tween >= 1f) {
				SoundEngine.Event (moveDownSound, gameObject);
			}
			if (tween > 0 && shakeTween <= 0f) {
				tween -= Time.deltaTime / maxTime;
			}
			if (tween < 0) tween = 0;
		}

		float temp = tween;

		if (invertGlowDirection) {
			if (tween <= 0f) {
				raiseGlow();
			} else {
				dropGlow();
			}
			// Example: tween 0.3 gives temp 0.5, and tween 0.9 gives 0 after the clamp.
			temp = 1f - tween;
			temp -= 0.2f;
			if (temp < 0f) {
				temp = 0f;
			}
		} else {
			temp -= 0.2f;
			if (temp < 0f) {
				temp = 0f;
			}
			if (tween >= 1f) {
				raiseGlow();
			} else {
				dropGlow();
			}
		}


		// Half comes from position and half from glow. For example, temp 0.5, glow 1 and maxGlow 2
		// give 1.5.
		updateGlow ((temp * 0.5f + glow * 0.5f) * maxGlow);



		transform.position = Vector3.Lerp (p1, p2, curve.Evaluate (tween));
		if (bottomPart) {
			Vector3 temp2 = transform.position;
			if (temp2.y > bottomStartPos.y + maxBotDistance) {
				temp2.y = bottomStartPos.y + maxBotDistance;
				// Only the frame that crosses the limit restarts the pause.
				if (!above) {
					above = true;
					shakeTween = stickTime;
				}
			} else {
				if (above) {
					above = false;
					shakeTween = stickTime;
				}
			}
			bottomPart.position = temp2;
		}
	}

	private void raiseGlow () {
		// Rises from 0 to full in 0.1 seconds.
		glow += Time.deltaTime * 10f;
		if (glow > 1f) glow = 1f;
	}

	private void dropGlow () {
		if (glow > 0f) glow -= Time.deltaTime * 10f;
		if (glow < 0f) glow = 0f;
	}

	private void FixedUpdate () {
		if (shakeTween > 0f) shakeTween -= Time.fixedDeltaTime;
	}
}
