/*
 * Turns a hit on the player into a one-point health loss, screen feedback and a knockdown, then
 * counts down a stun during which input is paused. ReceiveDamage passes a hit through the respawn
 * grace, invulnerability and enchant immunities, then hands knockdowns to fallOver, which sets
 * injuredTimer and invulTimer to stunTime and pauses input. FixedUpdate later plays the recover
 * animation and unpauses input when that timer runs out, or ends the stun early on a Dodge tap.
 * PlayerGlobal's just-took-damage flags carry over between calls, so a drown or hole right after
 * another hit costs no extra health.
 */
using UnityEngine;

public class DamageablePlayer : DamageableCharacter
{
	/// <summary>
	/// Seconds a knockdown lasts, with input paused and the player invulnerable; also the
	/// invulnerability given for a hit that cannot knock the player over.
	/// </summary>
	public float stunTime = 1f;

	public AnimationCurve timeSlowdown;

	private Animator anim;

	private WeaponControl weaponControl;

	private WeaponOffhandControl weaponOffhandControl;

	private PlayerInputControl inputControl;

	private DashPower dash;

	/// <summary>
	/// Counts down from stunTime in FixedUpdate: at or below 1 the recover animation starts, and at
	/// or below 0.3 a Dodge tap ends the stun.
	/// </summary>
	private float injuredTimer;

	private bool injured;

	/// <summary>
	/// Limits the recover trigger to one firing per knockdown; fallOver resets it.
	/// </summary>
	private bool playedRecover;

	private bool godmode;

	/// <summary>
	/// Maps poisonStack to the vignette lerp amount in updatePoison.
	/// </summary>
	public AnimationCurve poisonCurve;

	protected override void Start()
	{
		base.Start();
		// ReceiveDamage, Stun and fallOver use these components directly, so they must be present
		// on this object or its children.
		anim = GetComponentInChildren<Animator>();
		weaponControl = GetComponent<WeaponControl>();
		weaponOffhandControl = GetComponent<WeaponOffhandControl>();
		inputControl = GetComponent<PlayerInputControl>();
		dash = GetComponent<DashPower>();
	}

	/// <summary>
	/// The health bar computes the new maximum, which is copied into maxHealth before the clamp and
	/// refill; with no health bar nothing changes.
	/// </summary>
	public void SetHealthBonus(int newHp)
	{
		if (UIHealthEnergyBar.instance)
		{
			UIHealthEnergyBar.instance.SetHealthBonus(newHp);
			maxHealth = UIHealthEnergyBar.instance.GetMaxHealth();
			UIHealthEnergyBar.instance.SetValue((int)currentHealth);
			if (currentHealth > maxHealth)
			{
				currentHealth = maxHealth;
			}
			HealToFull();
		}

	}

	/// <summary>
	/// The clamp is followed by HealToFull, so the player always ends at the new maximum.
	/// </summary>
	public void SetMaxHP(int mh)
    {
		maxHealth = mh;
		if (currentHealth > maxHealth)
		{
			currentHealth = maxHealth;
		}
		HealToFull();

	}

	/// <summary>
	/// Returns false only during the respawn grace period; every other call returns true, even when
	/// invulnerability, death or an immunity stopped the hit.
	/// </summary>
	public override bool ReceiveDamage(float dmg, float poiseDamage, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f)
	{
		// Right after a respawn, only drowning and holes still get through.
		if (PlayerGlobal.instance.DidJustRespawn() && type != Damageable.DamageType.Drown && type != Damageable.DamageType.Hole)
		{
			return false;
		}
		// Drowning ignores invulnerability, so leftover stun invulnerability does not protect the
		// player in water.
		if (!IsInvul() || type == Damageable.DamageType.Drown)
		{
			if (IsAlive())
			{
				bool canKnockOver = true;
				bool canTakeDamage = true;
				// With no enchant controller, both flags stay true.
				if (EnchantController.instance)
				{
					canKnockOver = EnchantController.instance.CanGetKnockedOver(type);
					canTakeDamage = !EnchantController.instance.ImmuneTo(type);
				}
				// A drown or hole costs health only if no hit landed just before, or if the
				// earlier one was itself a drown or hole as PlayerGlobal reports it; e.g. a spike
				// hit followed by a hole costs one point, while two holes in a row cost two.
				if ((type != Damageable.DamageType.Drown && type != Damageable.DamageType.Hole) || (!PlayerGlobal.instance.DidJustTakeDamage() || PlayerGlobal.instance.DidJustTakeDamageHole()))
				{
					if (canTakeDamage)
					{
						// The base call always receives 1 rather than dmg, so every accepted hit
						// removes exactly one health point.
						base.ReceiveDamage(1f, poiseDamage, originPos, hitPos, type, hitForce);
					}
				}
				if (PlayerGlobal.instance)
				{
					if (type == Damageable.DamageType.Drown || type == Damageable.DamageType.Hole)
					{
						PlayerGlobal.instance.SetJustTookDamageHole();
					}
				}
				// Feedback and the just-took-damage flag apply when either effect gets through, so
				// an immune but knockable hit still flashes.
				if (canTakeDamage || canKnockOver)
				{
					if (ForestSpiritController.instance)
					{
						ForestSpiritController.instance.FearAll();
					}
					VignetteControl.instance.DamageFlash(0.1f);
					FovZoom.instance.ZoomTemp(0.15f, 0.1f);
					if (type != Damageable.DamageType.Hole && type != Damageable.DamageType.Drown)
					{
						SoundEngine.Event("PlayerTakeDamage");
					}
					if (PlayerGlobal.instance)
					{
						PlayerGlobal.instance.SetJustTookDamage();
					}
				}
				if (canKnockOver)
				{
					// IsAlive is checked again because the base call may have just brought health
					// to zero; a dead player falls with isDead set for any type but drowning.
					if (IsAlive())
					{
						switch (type)
						{
						case Damageable.DamageType.Standard:
						case Damageable.DamageType.Lightning:
						case Damageable.DamageType.Explosion:
						case Damageable.DamageType.Projectile:
						case Damageable.DamageType.Laser:
							fallOver(originPos);
							JeffersonBackpack.TakeDamage();
							break;
						}
					}
					else if (type != Damageable.DamageType.Drown)
					{
						fallOver(originPos, 1f, true);
					}
				}
				else
				{
					// A hit that cannot knock the player down still grants stunTime of
					// invulnerability, without pausing input.
					invulTimer = stunTime;
				}
				weaponControl.ClearBuffers();
				weaponControl.Cancel();
				weaponOffhandControl.Cancel();
			}
		}
		return true;
	}

	/// <summary>
	/// Same feedback and knockdown as a hit, but with no health loss and no invulnerability or
	/// respawn checks.
	/// </summary>
	public void Stun(Vector3 originPos)
	{
		if (ForestSpiritController.instance)
		{
			ForestSpiritController.instance.FearAll();
		}
		VignetteControl.instance.DamageFlash(0.1f);
		FovZoom.instance.ZoomTemp(0.15f, 0.1f);
		SoundEngine.Event("PlayerTakeDamage");
		fallOver(originPos, 1f, false);
		weaponControl.ClearBuffers();
		weaponControl.Cancel();
		weaponOffhandControl.Cancel();
	}

	/// <summary>
	/// Knockdown only: no flash, zoom, sound or weapon cancel.
	/// </summary>
	public void GetSmacked(Vector3 originPos)
	{
		if (ForestSpiritController.instance)
		{
			ForestSpiritController.instance.FearAll();
		}
		fallOver(originPos, 1f, false);
	}

	private void dropWeapon(Vector3 dir)
	{
		if (weaponControl)
		{
			weaponControl.DropWeapon(dir);
		}
	}

	/// <summary>
	/// The push and the new facing both follow the direction from originPos to the player, so the
	/// player ends up facing away from the source.
	/// </summary>
	private void fallOver(Vector3 originPos, float hitForce = 1f, bool isDead = false)
	{
		Vector3 normalized = (base.transform.position - originPos).normalized;
		dash.ClearBuffer();
		PlayerGlobal.instance.PauseInput();
		injuredTimer = stunTime;
		injured = true;
		playedRecover = false;
		// Clearing every bool first lets gethit play from whatever state was active.
		TurnAllAnimsOff();
		anim.SetTrigger("gethit");
		if (isDead)
		{
			anim.SetBool("dead", true);
			dropWeapon(normalized * 12f);
		}
		// Yaw in degrees of that direction; e.g. a source on the player's -x side gives (1,0,0)
		// and a yaw of 90.
		float y = Mathf.Atan2(normalized.x, normalized.z) * Mathf.Rad2Deg;
		PlayerGlobal.instance.SetRotation(Quaternion.Euler(0f, y, 0f));
		invulTimer = stunTime;
		anim.SetBool("recover", false);
		// hitForce scales both arguments; e.g. 2 gives a speed of 24 with 0.4 as the second
		// argument.
		knockBack.ApplyExternalVelocity(normalized * 12f * hitForce, 0.2f * hitForce);
	}

	private void OnDeath()
	{
		SoundEngine.Event("PlayerDeath", base.gameObject);
	}

	private void playRecoverAnim()
	{
		if (!playedRecover)
		{
			playedRecover = true;
			anim.SetTrigger("recover");
		}
	}

	public void ToggleGodMode()
	{
		godmode = !godmode;
		Debug.Log("<color=green>TOGGLE GOD MODE: </color>" + godmode);
	}

	public void SetGodMode(bool value)
	{
		godmode = value;
		Debug.Log("<color=green>SET GOD MODE: </color>" + godmode);
	}

	protected override void Update()
	{
		base.Update();
		if (VignetteControl.instance)
		{
			VignetteControl.instance.SetPlayerHP((int)GetCurrentHealth());
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		// Renewing one second of invulnerability every physics step means it never expires while
		// god mode is on.
		if (godmode)
		{
			SetInvul(1f);
		}
		// Within the last 0.3 seconds of a living player's stun, Dodge cancels the rest with a
		// forced roll.
		if (IsAlive() && injuredTimer <= 0.3f && injured && Buttons.Tapped("Dodge"))
		{
			PlayerGlobal.instance.UnPauseInput();
			PlayerGlobal.instance.ForceRoll();
			injured = false;
		}
		if (injuredTimer > 0f)
		{
			injuredTimer -= Time.fixedDeltaTime;
			// With the default stunTime of 1, this holds on the first step, so recovery starts at
			// once.
			if (injured && injuredTimer <= 1f && IsAlive())
			{
				playRecoverAnim();
			}
			// Both branches require IsAlive, so a dead player stays injured with input paused.
			if (injured && injuredTimer <= 0f && IsAlive())
			{
				injured = false;
				PlayerGlobal.instance.UnPauseInput();
			}
		}
	}

	public bool IsInjured()
	{
		return injured;
	}

	public override void Die()
	{
		Debug.Log("DIE");
		GameTools.WaitFrames(3);
		ScreenShake.ShakeXY(15f, 15f, 8);
		onDeathActions();
		GameSave.SaveGameState();
	}

	public void TurnAllAnimsOff()
	{
		AnimatorControllerParameter[] parameters = anim.parameters;
		for (int i = 0; i < parameters.Length; i++)
		{
			AnimatorControllerParameter animatorControllerParameter = parameters[i];
			if (animatorControllerParameter.type == AnimatorControllerParameterType.Bool || animatorControllerParameter.type == AnimatorControllerParameterType.Trigger)
			{
				anim.SetBool(animatorControllerParameter.name, value: false);
			}
		}
	}

	protected override void startDrown()
	{
		SoundEngine.Event("PlayerDrown", base.gameObject);
		JeffersonBackpack.Drown();
	}

	protected override void updateDrown()
	{
	}

	protected override void updatePoison()
	{
		if (poisonFrame)
		{
			ScreenShake.Shake(1f + poisonStack * 3f, 4);
			FovZoom.instance.Zoom(poisonStack * 0.1f, 1f);
			// Deeper stacks shake and zoom harder; e.g. a stack of 2 gives a shake of 7 and a zoom
			// of 0.2.
			VignetteControl.instance.LerpTo(poisonVignetteShift * 1.5f, 0.5f, 0.6f, poisonCurve.Evaluate(poisonStack));
		}
		base.updatePoison();
	}
}
