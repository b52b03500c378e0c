/*
 * The soul the Silent Servant leaves when it falls. Shown with a camera focus and the arena's mid
 * point, it rises from where it was placed to above the mid point with the camera held on it,
 * hovers there, then flies into the player and lets the camera go.
 */
using UnityEngine;

public class UpgraderSoul : MonoBehaviour
{
	public float riseHeight = 4f;
	public float riseTime = 2f;
	public float holdTime = 1.5f;
	public float flySpeed = 20f;
	public float camStrength = 1f;

	CameraFocusObject cam;
	Transform midPoint;
	Vector3 startPos;
	float tween;
	float holdTimer;

	public void SetCam(CameraFocusObject c)
	{
		cam = c;
	}

	public void SetMidPoint(Transform t)
	{
		midPoint = t;
	}

	void OnEnable()
	{
		startPos = transform.position;
		tween = 0f;
		holdTimer = holdTime;
	}

	void Update()
	{
		if (tween < 1f)
		{
			tween += Time.deltaTime / riseTime;
			if (tween > 1f)
				tween = 1f;

			Vector3 top = (midPoint ? midPoint.position : startPos) + Vector3.up * riseHeight;
			// Eases in and out.
			float t = tween * tween * (3f - 2f * tween);
			transform.position = Vector3.Lerp(startPos, top, t);

			if (cam && cam.strength < camStrength * tween)
				cam.strength = camStrength * tween;
		}
		else if (holdTimer > 0f)
		{
			holdTimer -= Time.deltaTime;
		}
		else if (PlayerGlobal.instance)
		{
			Vector3 target = PlayerGlobal.instance.transform.position + Vector3.up;
			Vector3 diff = target - transform.position;
			float step = flySpeed * Time.deltaTime;

			if (diff.magnitude <= step)
			{
				absorb();
				return;
			}

			transform.position += diff.normalized * step;
		}

		if (cam)
			cam.transform.position = transform.position;
	}

	void absorb()
	{
		if (cam)
			cam.Kill(1f);

		gameObject.SetActive(false);
	}
}
