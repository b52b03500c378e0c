/*
 * A lock-driven platform that dissolves in and out and switches its colliders to match. With
 * fadeOutOnLock set, it is visible and solid when unlocked and dissolved without collision when
 * locked; with it cleared, the reverse. Start puts the colliders and dissolve in the unlocked
 * arrangement, and Update then fades toward whatever IsLocked reports. unlockKey can unlock it,
 * optionally after unlockDelay.
 */
using UnityEngine;

public class PlatformLock : BaseLock
{
	public BaseKey unlockKey;
	public float fadeTime = 1f;
	public bool fadeOutOnLock = true;

	MeshRenderer[] meshes;
	float dissolve;
	MaterialPropertyBlock _propBlock;
	Collider[] col;
	public float unlockDelay;
	float timer;

	protected override void Start()
	{
		base.Start();
		col = GetComponentsInChildren<Collider>();
		_propBlock = new MaterialPropertyBlock();
		meshes = GetComponentsInChildren<MeshRenderer>();

		for (int i = 0; i < meshes.Length; i++)
		{
			if (meshes[i].material.HasProperty("_DissolveTex"))
			{
				// Gives each mesh a different offset into the dissolve texture.
				meshes[i].material.SetTextureOffset("_DissolveTex", new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)));
			}
		}

		for (int i = 0; i < col.Length; i++)
		{
			col[i].enabled = fadeOutOnLock;
		}
		if (!fadeOutOnLock)
		{
			dissolve = 1f;
			updateDissolve();
		}


		if (unlockKey != null && unlockKey.IsUnlocked())
		{
			activateUnlock();
		}
	}

	protected override void doUnlock()
	{
		base.doUnlock();
		for (int i = 0; i < col.Length; i++)
		{
			col[i].enabled = fadeOutOnLock;
		}
	}

	protected override void doLock()
	{
		base.doLock();
		for (int i = 0; i < col.Length; i++)
		{
			col[i].enabled = !fadeOutOnLock;
		}
	}

	void FixedUpdate()
	{
		// The timer check keeps a running delay from being restarted every step. For example,
		// unlockDelay 0.5 at a 0.02 s step unlocks after 25 steps.
		if (unlockKey && unlockKey.IsUnlocked() && IsLocked() && timer <= 0f)
		{
			if (unlockDelay > 0f)
			{
				timer = unlockDelay;
			}
			else
			{
				activateUnlock();
			}
		}
		if (timer > 0f)
		{
			timer -= Time.fixedDeltaTime;
			if (timer <= 0f)
			{
				activateUnlock();
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		// Moves toward 0 (shown) at 1/fadeTime per second when the state calls for visibility, and
		// toward 1 otherwise.
		if (IsLocked() && !fadeOutOnLock || !IsLocked() && fadeOutOnLock)
		{
			if (dissolve > 0f)
			{
				dissolve -= Time.deltaTime / fadeTime;
				if (dissolve <= 0f)
				{
					dissolve = 0f;
				}
				updateDissolve();
			}
		}
		else
		{
			if (dissolve < 1f)
			{
				dissolve += Time.deltaTime / fadeTime;
				if (dissolve >= 1f)
				{
					dissolve = 1f;
				}
				updateDissolve();
			}
		}
	}

	void activateUnlock()
	{
		// Empties the inherited key list and clears inversion before unlocking.
		key = new BaseKey[0];
		invertLock = false;
		Unlock(false);
	}

	void updateDissolve()
	{
		for (int i = 0; i < meshes.Length; i++)
		{
			meshes[i].GetPropertyBlock(_propBlock);
			_propBlock.SetFloat("_DissolveAmount", dissolve);
			meshes[i].SetPropertyBlock(_propBlock);
			// Fully dissolved renderers are disabled outright.
			if (dissolve >= 1f)
			{
				meshes[i].enabled = false;
			}
			else
			{
				meshes[i].enabled = true;
			}
		}
	}
}
