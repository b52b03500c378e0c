/*
 * Dissolves every child MeshRenderer in and out by writing 1 - fade to "_Dissolve" through one
 * property block. fade rises over fadeInTime seconds. After FadeOut it falls over fadeOutTime, and
 * the object deactivates itself at zero.
 */
using UnityEngine;

public class ExpositionImage : MonoBehaviour
{
	bool fadeIn = true;
	public float fadeInTime;
	private float fade;
	public float fadeOutTime;
	private bool fadeOut;

	private MeshRenderer[] meshes;

	MaterialPropertyBlock _props;


	void Start()
	{
		_props = new MaterialPropertyBlock();
		meshes = GetComponentsInChildren<MeshRenderer>();
		updateMeshes();
	}

	// Update is called once per frame
	void Update()
	{
		if (fadeIn)
		{
			if (fade < 1.0f)
			{
				fade += Time.deltaTime / fadeInTime;
			}

			if (fade >= 1.0f)
			{
				fadeIn = false;
				fade = 1f;
			}
		}

		if (fadeOut)
		{
			if (fade > 0f)
			{
				fade -= Time.deltaTime / fadeOutTime;
				if (fade <= 0f)
				{
					gameObject.SetActive(false);
				}
			}
		}

		updateMeshes();
	}

	void updateMeshes()
	{
		for (int i = 0; i < meshes.Length; i++)
		{
			meshes[i].GetPropertyBlock(_props);
			_props.SetFloat("_Dissolve", 1 - fade);
			meshes[i].SetPropertyBlock(_props);
		}
	}

	public void FadeOut()
	{
		// Clearing fadeIn stops an unfinished fade-in from working against the fade-out.
		fadeIn = false;
		fadeOut = true;
	}
}
