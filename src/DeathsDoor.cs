/*
 * Darkens the scene as the camera nears this object. Each frame the camera distance becomes a 0–1
 * percent between minDistance and maxDistance. Below 1, the ambient colour, main light, box alpha
 * and deathsDoorLight are blended toward their door values. begin saves the starting ambient
 * colour and light intensity when the camera first comes in range, and end restores them when it
 * leaves.
 */
using UnityEngine;

public class DeathsDoor : MonoBehaviour
{
	public float maxDistance;
	public float minDistance;
	public Light mainLight;
	public float endLightIntensity;
	private float startLightIntensity;
	public Color ambientColor;
	private Color ambientStartColor;
	private bool active;
	public MeshRenderer boxMesh;
	private Color boxColor;
	public Light deathsDoorLight;

	private void Update()
	{
		// At or inside minDistance the percent is 0 (full effect); at maxDistance or beyond it is
		// 1 (no effect).
		float percent = Mathf.Clamp(camGetPercent(), 0f, 1f);

		if (percent < 1f)
		{
			if (!active)
			{
				begin();
			}

			RenderSettings.ambientLight = Color.Lerp(ambientColor, ambientStartColor, percent);
			if (mainLight)
			{
				mainLight.intensity = Mathf.Lerp(endLightIntensity, startLightIntensity, percent);
			}
			boxColor.a = 1f - percent;
			if (boxMesh)
			{
				boxMesh.material.color = boxColor;
			}
			if (deathsDoorLight)
			{
				// Goes from 0 at the outer sphere to 15 at the inner one; halfway gives 7.5.
				deathsDoorLight.intensity = (1f - percent) * 15f;
			}
		}
		else if (active)
		{
			end();
		}
	}

	void begin()
	{
		active = true;
		ambientStartColor = RenderSettings.ambientLight;
		if (mainLight)
		{
			startLightIntensity = mainLight.intensity;
		}
		if (deathsDoorLight)
		{
			deathsDoorLight.intensity = 0f;
			deathsDoorLight.gameObject.SetActive(true);
		}
		if (boxMesh)
		{
			boxMesh.material.color = Color.clear;
			boxMesh.gameObject.SetActive(true);
		}
	}

	void end()
	{
		active = false;
		RenderSettings.ambientLight = ambientStartColor;
		if (mainLight)
		{
			mainLight.intensity = startLightIntensity;
		}
		if (deathsDoorLight)
		{
			deathsDoorLight.intensity = 0f;
			deathsDoorLight.gameObject.SetActive(false);
		}
		if (boxMesh)
		{
			boxMesh.material.color = Color.clear;
			boxMesh.gameObject.SetActive(false);
		}
	}

	float camGetPercent()
	{
		float dist = Vector3.Distance(CameraMovementControl.instance.transform.position, transform.position);
		// Example: min 5, max 25 and camera 15 away gives (15 - 5) / 20 = 0.5.
		float percent = (dist - minDistance) / ((maxDistance) - minDistance);
		return percent;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(transform.position, maxDistance);
		Gizmos.DrawWireSphere(transform.position, minDistance);
	}
}
