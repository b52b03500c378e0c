/*
 * A reusable HurlSpore that shows a spinning marker just below its landing point while in flight.
 * Landing hides the marker. The missile is then destroyed at once if deleteObject is set, or
 * deactivated two seconds later. ThrowAt resets the landed flag, marker scale and mesh, so a
 * deactivated missile can be thrown again.
 */
using UnityEngine;

/** custom missile that spawns in clusters */
public class RedeemerMissile : HurlSpore
{
	private Vector3 forward = Vector3.right;
	public Transform target;
	public bool deleteObject;

	private float mScale;
	private float landedTimer;
	protected override void Start()
	{

		base.Start();
	}

	protected override void Update()
	{
		base.Update();

		// delete after in air
		if (landedTimer > 0)
		{
			landedTimer -= Time.deltaTime;
			if (landedTimer <= 0)
			{
				if (deleteObject)
				{
					GameObject.Destroy(gameObject);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
		}

		// scale the spore target
		mScale = Mathf.Lerp(mScale, 1, Time.deltaTime * 5);
		target.localScale = Vector3.one * mScale * 0.4f;
		// The marker sits 0.9 units below the landing point and grows from 0 toward 0.4 scale.
		target.position = endPos - Vector3.up * 0.9f;
		target.up = Vector3.up;
		// Turns the marker's facing 100 degrees per second about the vertical.
		forward = Quaternion.Euler(0, Time.deltaTime * 100, 0) * forward;
		target.forward = forward;
	}

	/// <summary>
	/// Empty overrides replace the base class versions, so landedTimer alone ends the missile's
	/// life.
	/// </summary>
	protected override void handleParticlesOnLanding()
	{

	}

	protected override void updateDeletion()
	{

	}

	protected override void land()
	{
		base.land();
		target.gameObject.SetActive(false);
		landedTimer = 2;
		// With deleteObject the object is destroyed right here, so the two-second timer only
		// matters for deactivation.
		if (deleteObject)
		{
			GameObject.Destroy(gameObject);
		}
	}

	public override void ThrowAt(Vector3 pos)
	{
		base.ThrowAt(pos);
		target.gameObject.SetActive(true);
		landed = false;
		mScale = 0;
		if (mesh)
		{
			mesh.enabled = true;
		}
	}
}
