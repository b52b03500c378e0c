/*
 * Runs a ghost that fades in, becomes triggerable, then dissolves away. The spawnKey gates it. If
 * the key counts as unlocked in Start, the object disables itself. If it counts as unlocked in
 * OnEnable, the object becomes active. Without an unlocked key, Update does nothing. While active,
 * the fade-in uncovers triggerBox. Once the button is triggered and the speech is complete, the
 * dissolve plays with particles and sound, and the object disables itself after five seconds.
 */
using UnityEngine;

public class LodGhost : ButtonTarget
{
	public NPCCharacter speech;

	public GameObject triggerBox;

	public Renderer mesh;

	public float dissolveMax;

	public float dissolveSpeed;

	private float endTimer;

	public ParticleSystem pSys;

	private bool didEnd;

	private float dissolveIn;

	private MaterialPropertyBlock _properties;

	/// <summary>
	/// The outgoing dissolve starts at -5 and rises by dissolveSpeed per second.
	/// </summary>
	private float dissolve = -5f;

	private void Start()
	{
		this._properties = new MaterialPropertyBlock();
		this.dissolveIn = this.dissolveMax;
		this.updateMaterial(this.dissolveIn);
		this.triggerBox.SetActive(false);
		// A dissolveMax of zero or less shows the trigger box straight away.
		if (this.dissolveIn <= 0f)
		{
			this.triggerBox.SetActive(true);
		}
		if (this.spawnKey && this.spawnKey.IsUnlocked(true))
		{
			base.gameObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
		if (this.spawnKey && this.spawnKey.IsUnlocked())
		{
			this.active = true;
		}
	}

	public override void Trigger()
	{
		base.Trigger();
		this.speech.Trigger();
	}

	private void Update()
	{
		if (!this.active)
		{
			return;
		}
		if (this.dissolveIn > 0f)
		{
			// The fade-in runs at twice dissolveSpeed. For example, dissolveMax 3 with speed 1
			// reaches zero after 1.5 s.
			this.dissolveIn -= Time.deltaTime * this.dissolveSpeed * 2f;
			this.updateMaterial(this.dissolveIn);
			if (this.dissolveIn <= 0f)
			{
				this.triggerBox.SetActive(true);
			}
		}
		if (base.IsTriggered() && this.speech.IsCompleted())
		{
			this.dissolve += Time.deltaTime * this.dissolveSpeed;
			this.updateMaterial(this.dissolve);
			// The didEnd flag makes the one-off steps run only on the first frame, while the
			// dissolve value keeps rising every frame.
			if (!this.didEnd)
			{
				this.triggerBox.SetActive(false);
				this.endTimer = 5f;
				this.didEnd = true;
				this.pSys.Play();
				SoundEngine.Event("LordGhostDissolve", base.gameObject);
			}
		}
		if (this.endTimer > 0f)
		{
			this.endTimer -= Time.deltaTime;
			if (this.endTimer <= 0f)
			{
				this.pSys.Stop();
				base.gameObject.SetActive(false);
			}
		}
	}

	private void updateMaterial(float d)
	{
		// Reading the current block first keeps other per-renderer properties intact.
		this.mesh.GetPropertyBlock(this._properties);
		this._properties.SetFloat("_Dissolve", d);
		this._properties.SetVector("_SourcePoint", this.transform.position);
		this.mesh.SetPropertyBlock(this._properties);
	}

	public BaseKey spawnKey;

	private bool active;
}
