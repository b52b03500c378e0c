/*
 * The silence a servant's tuning slam casts on the player. It follows the player, tinted with the
 * caster's color, and stays locked until the caster unlocks it; unlocked, it fades away and
 * removes itself.
 */
using UnityEngine;

public class SilenceEffect : MonoBehaviour
{
	public Color color = Color.white;
	public float fadeTime = 0.5f;

	bool locked = true;
	float fadeTween;

	Renderer[] renderers;
	ParticleSystem[] particles;
	MaterialPropertyBlock props;

	void Start()
	{
		renderers = GetComponentsInChildren<Renderer>();
		particles = GetComponentsInChildren<ParticleSystem>();
		props = new MaterialPropertyBlock();
		applyColor(1f);
	}

	void Update()
	{
		if (PlayerGlobal.instance)
			transform.position = PlayerGlobal.instance.transform.position;

		if (!locked)
		{
			fadeTween += Time.deltaTime / fadeTime;
			applyColor(1f - fadeTween);

			if (fadeTween >= 1f)
				Destroy(gameObject);
		}
	}

	public bool IsLocked()
	{
		return locked;
	}

	public void Unlock()
	{
		if (!locked)
			return;

		locked = false;

		if (particles != null)
		{
			for (int i = 0; i < particles.Length; i++)
				particles[i].Stop();
		}
	}

	void applyColor(float alpha)
	{
		if (renderers == null)
			return;

		Color c = color;
		c.a *= Mathf.Clamp(alpha, 0f, 1f);

		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].GetPropertyBlock(props);
			props.SetColor("_Color", c);
			renderers[i].SetPropertyBlock(props);
		}
	}
}
