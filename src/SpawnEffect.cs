/*
 * Animates a spawn glyph through its material's _Cutoff and _Glow using a property block. After a
 * random delay of up to 0.1 s it tweens in over about one second, holds for maxLifeTime, then
 * tweens out over fadeOutTime and destroys itself. DidSpawnEnemy cuts the hold to its last quarter
 * second, shortens the fade to 0.75 s and flashes the glow.
 */
using UnityEngine;

public class SpawnEffect : MonoBehaviour {
	float tween;
	public float tweenInTime = 0.5f;
	float flipper = 1f;
	float lifeTimer;
	public float maxLifeTime = 1f;
	public float fadeOutTime = 1f;

	bool done;

	protected MaterialPropertyBlock _propBlock;
	public MeshRenderer mRend;
	float randomDelay;

	float glowAdditive = 0f;

	float randomMultiplier = 1f;

	float baseGlow = 1.4f;
	float glow = 1f;
	float glowPulse = 4f;
	public AnimationCurve glowCurve;

	float scaleTween;
	public float maxScale = 1f;
	float angle;
	void Start () {
		SoundEngine.Event("WaveBattleSpawnGlyph", gameObject);
		_propBlock = new MaterialPropertyBlock();
		randomMultiplier = Random.Range(0.95f, 1.05f);
		randomDelay = Random.Range(0f, 0.1f);
		updateShader();
	}
	void Update() {
		if (randomDelay > 0f) {
			randomDelay -= Time.deltaTime;
		} else {
			if (!done && tween < 1f) {
				tween += Time.deltaTime * randomMultiplier;
				if (tween >= 1f) {
					done = true;
				}
				if (glowAdditive < 1f && tween > 0.5f) {
					glowAdditive += Time.deltaTime / 0.3f;
				}
			} else {
				if (lifeTimer < maxLifeTime) {
					if (glowAdditive < 1f) {
						glowAdditive += Time.deltaTime / 0.3f;
					}
					lifeTimer += Time.deltaTime;
					if (lifeTimer >= maxLifeTime) {
						tween = 1f;
						// Setting tween to 1 starts the fade from fully shown, even when
						// DidSpawnEnemy cut the tween-in short.
						flipper = -1f;
					}
				} else {
					if (glowAdditive > 0f) {
						glowAdditive -= Time.deltaTime / 0.2f;
					}
					tween -= Time.deltaTime / fadeOutTime * randomMultiplier;
					// During the fade, glow follows glowCurve scaled by glowPulse, replacing any
					// flash set by DidSpawnEnemy.
					glow = glowCurve.Evaluate(tween) * glowPulse;
					if (tween <= 0f) {
						Destroy(gameObject);
					}
				}
			}
			updateShader();
		}
	}

	void updateShader() {
		if (mRend) {
			mRend.GetPropertyBlock(_propBlock);
			_propBlock.SetFloat("_Cutoff", tween);
			_propBlock.SetFloat("_Glow", (glow + glowAdditive) * baseGlow);
			mRend.SetPropertyBlock(_propBlock);
		}
	}
	public void End() {
		lifeTimer = maxLifeTime;
	}
	public void DidSpawnEnemy() {
		if (lifeTimer < maxLifeTime) {
			glow = glowPulse;
			lifeTimer = maxLifeTime - 0.25f;
			done = true;
			fadeOutTime = 0.75f;
		}
	}
}
