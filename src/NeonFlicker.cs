/*
 * Makes a mesh's emission blink by alternating on and off phases of random length, writing color
 * times onIntensity or offIntensity to _EmissionColor on its instance material. A second timer
 * switches a modifier between 1 and 4 every 1 to 3 seconds, which stretches the on phases while it
 * is 4.
 */
using UnityEngine;

public class NeonFlicker : MonoBehaviour
{
	public Color color;
	float strength = 1f;
	public float onIntensity;
	public float offIntensity;
	public float onTime;
	public float offTime;
	float modifier = 1f;
	Material mat;
	MeshRenderer mesh;

	float timer;
	float modTimer;
	bool flicker;

	void Start()
	{
		mesh = GetComponent<MeshRenderer>();
		mat = mesh.material;
	}

	void Update()
	{
		if (timer > 0f)
		{
			timer -= Time.deltaTime;
		}
		else
		{
			if(!flicker )
            {
				on();
            }
			else
            {
				off();
            }
		}

		if (modTimer > 0f)
		{
			modTimer -= Time.deltaTime;
		}
		else
		{
			flipModifer();
		}
	}

	void off()
	{
		flicker = !flicker;
		timer = Random.Range(0f, 1f) * offTime;
		Color glow = color * offIntensity;
		mat.SetColor("_EmissionColor", glow);
		mesh.material = mat;
	}

	void on()
	{
		flicker = !flicker;
		// For example, onTime 0.5 with modifier 4 gives an on phase of up to 2 seconds.
		timer = Random.Range(0f, 1f) * onTime * modifier;
		Color glow = color * onIntensity;
		mat.SetColor("_EmissionColor", glow);
		mesh.material = mat;
	}

	void flipModifer()
	{
		modTimer = Random.Range(1f, 3f);
		if (modifier < 2f)
		{
			modifier = 4f;
		}
		else
		{
			modifier = 1f;
		}

	}
}
