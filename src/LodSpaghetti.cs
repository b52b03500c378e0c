/*
 * Steers moveBone through a snapshot of pointList positions, turning gradually toward each point.
 * The first point is replaced by a spot 25 units above, and the last follows its transform live.
 * Over 2 seconds the object stretches and speeds up. Near the end it glows, and past the last
 * point the bone shrinks while glowing continues.
 */
using UnityEngine;

public class LodSpaghetti : MonoBehaviour
{
	public float speed = 1f;

	public float maxSpeed = 1f;

	public float trackingSpeed = 1f;

	public float scaleSpeed = 8f;

	private Vector3 stretchScale = new Vector3(0.3f, 1.9f, 0.3f);

	private Vector3 baseScale = new Vector3(1f, 1f, 1f);

	public float chromaDecayTime = 1f;

	public Transform[] pointList;

	public Transform moveBone;

	private Vector3[] posList;

	private int index;

	private float useSpeed;

	private float scaleTween;

	private Renderer[] renderlist;

	private MaterialPropertyBlock _propBlock;

	private float glow;

	private Vector3 diff;

	private Vector3 dir;

	private float _cracks;

	private void Start()
	{
		posList = new Vector3[pointList.Length];
		for (int i = 0; i < posList.Length; i++)
		{
			posList[i] = pointList[i].position;
		}
		renderlist = GetComponentsInChildren<Renderer>();
		_propBlock = new MaterialPropertyBlock();
		// Start point replaced by a spot 25 units above this object.
		posList[0] = base.transform.position + Vector3.up * 25f;
	}

	private void Update()
	{
		// Only the final target is refreshed each frame. The others stay fixed from Start.
		posList[posList.Length - 1] = pointList[posList.Length - 1].position;
		if (index < posList.Length)
		{
			if (scaleTween < 1f)
			{
				scaleTween += Time.deltaTime / 2f;
			}
			base.transform.localScale = Vector3.Lerp(baseScale, stretchScale, scaleTween);
			// scaleTween reaches 1 after 2 seconds, moving speed from speed to maxSpeed.
			useSpeed = Mathf.Lerp(speed, maxSpeed, scaleTween);
			if (index < posList.Length)
			{
				diff = posList[index] - moveBone.position;
				dir = Vector3.Lerp(dir, diff.normalized, Time.deltaTime * trackingSpeed);
				// A point counts as reached within 4 units.
				if (diff.magnitude < 4f)
				{
					index++;
				}
				// With useSpeed 10 and dt 0.016, the lerp factor is 0.16 toward a 0.25-unit step,
				// about 0.04 units per frame. The factor clamps at 1.
				moveBone.position = Vector3.Lerp(moveBone.position, moveBone.position + dir.normalized * useSpeed / 40f, Time.deltaTime * useSpeed);
			}
			// Glow begins once the second-to-last point is the target.
			if (index >= posList.Length - 2)
			{
				glowUp();
			}
			return;
		}
		diff = posList[posList.Length - 1] - moveBone.position;
		dir = Vector3.Lerp(dir, diff.normalized, Time.deltaTime * trackingSpeed);
		moveBone.position = Vector3.Lerp(moveBone.position, moveBone.position + dir.normalized * useSpeed / 40f, Time.deltaTime * useSpeed);
		moveBone.localScale = Vector3.Lerp(moveBone.localScale, Vector3.zero, Time.deltaTime * scaleSpeed * 2f);
		glowUp();
	}

	private void glowUp()
	{
		// Glow grows by 2 per second without limit. A property block sets _Glow and _CrackAmount
		// on each renderer without new material instances.
		glow += Time.deltaTime * 2f;
		for (int i = 0; i < renderlist.Length; i++)
		{
			renderlist[i].GetPropertyBlock(_propBlock);
			_propBlock.SetFloat("_Glow", glow);
			_propBlock.SetFloat("_CrackAmount", _cracks);
			renderlist[i].SetPropertyBlock(_propBlock);
		}
	}

	public void SetCracks(float c)
	{
		_cracks = c;
	}

	private void OnDrawGizmos()
	{
		for (int i = 0; i < pointList.Length - 1; i++)
		{
			Gizmos.DrawLine(pointList[i].position, pointList[i + 1].position);
		}
		Gizmos.DrawSphere(moveBone.position + diff.normalized, 1f);
	}
}
