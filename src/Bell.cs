using UnityEngine;

public class Bell : Damageable 
{
	public float hitPower = 1.0f;

	public float friction = .9f;

	// Flash duration in seconds
	public float flashTime = 2.0f;
	public AnimationCurve fadeCurve;

	private Rigidbody body;

	private Vector3 diff;

	public Color flashColor;

	// Use this for initialization
	protected override void Start () {
		body = GetComponent<Rigidbody>();
	}

	// Damp the swing every physics step
	protected override void FixedUpdate () {
		
		if (body) {
			body.angularVelocity *= friction;
		}
	}

	// Receive a damage event, apply the effects and play the hit event
	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f)
	{
		Debug.Log ("BELL TYPE: " + type);
		diff = (transform.position - originPos);
		diff.y = 0;
		diff = Quaternion.Euler (0, -90, 0) * diff.normalized;
		body.angularVelocity = diff * hitPower;

		Debug.Log ("BELL HIT");

		alterTime ();

		return true;
	}

	private void alterTime()
	{

		// Alter the time if the screen isnt currently fading, avoids getting stuck in double fade stuff
		if (!ScreenFade.instance.IsFading ()) {
			LightNight.nightTime = !LightNight.nightTime;
			ScreenFade.instance.SetColor (flashColor, false);
			ScreenFade.instance.FadeIn (flashTime, true, fadeCurve);
			ScreenShake.Shake (6.0f, (int)(0.9f * flashTime * 60.0f));
			if (LightNight.nightTime) {
				SoundEngine.Event("BellHitChangeToNight", this.gameObject);
			}
			else{
				SoundEngine.Event("BellHitChangeToDay", this.gameObject);
			}
		} else {
			SoundEngine.Event("BellHitNoChange", this.gameObject);
		}

	}
}
