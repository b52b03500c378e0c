/*
 * A damageable shell that is launched rather than hurt. Taking damage sends it along the player's
 * input at a speed scaled by the damage. Its collisions then damage other targets, break SmashCube
 * blocks when fast enough, or bounce off solid layers. Its velocity lives in both
 * CharacterMovementControl and IceController; both setters here update the two together, and
 * getSpeed reads the larger.
 */
using UnityEngine;

public class SmashShell : Damageable
{
    private CharacterMovementControl movement;
    private IceController iceControl;

    private float invulTime;

    private bool fullCharge;

    protected override void Start()
    {
        base.Start();

        movement = GetComponent<CharacterMovementControl>();
        iceControl = GetComponent<IceController>();

        movement.SetShouldUpdateRotation(false);
    }

    private void FixedUpdate()
    {
        if (invulTime > 0)
        {
            invulTime -= Time.fixedDeltaTime;
        }
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f)
    {
        if(invulTime <= 0)
        {
            // A 0.3-second window ignores repeated hits so one strike launches only once; the
            // method still returns true during it.
            invulTime = 0.3f;

            // When the stick is near centre, the player's last input direction is used instead.
            Vector3 newDir = Buttons.LocalAxis3();
            if (newDir.magnitude <= 0.05f)
            {
                newDir = PlayerGlobal.instance.GetLastInput();
            }

            // Power is dmg / 3, capped at 1, then scaled by 1.2. For example, dmg 1 gives 0.4 of
            // maxSpeed, and dmg 3 or more gives 1.2.
            float power = (dmg / 3);
            if(power > 1)
            {
                power = 1;
            }
            ChangeDirection(newDir, power * 1.2f);
            
            // Freeze friction
            if(power >= 0.95f)
            {
                // Near full power friction is set to 1; reflectVelocity later puts it back to
                // 0.975.
                iceControl.friction = 1;
            }

            // Hit stop
            GameTools.Wait(0.07f);

            // SOUND ENGINE
            if (dmg >= 3)
            {
                SoundEngine.Event("FullPowerProjectileReturn", this.gameObject);
            }
            else
            {
                SoundEngine.Event("ProjectileReturn", this.gameObject);
            }
        }        
        return true;
	}

    public void ChangeDirection(Vector3 v, float power)
    {
        movement.SetVelocity(v * movement.maxSpeed * power);
        iceControl.SetVelocity(v * movement.maxSpeed * power);
        Debug.Log("HIT SHELL VEL: " + movement.GetVelocity());
    }

    private void OnCollisionEnter(Collision collision)
	{
        if (collision.transform.gameObject.tag != "Player")
        {
            Debug.Log(collision.transform.gameObject.name);
            SmashCube shellBreakableTarget = collision.transform.GetComponent<SmashCube>();
            if(shellBreakableTarget)
			{
                // Blocks break only above 40% of maxSpeed; slower hits bounce off the contact
                // normal.
                if (getSpeed() / movement.maxSpeed > 0.4f)
                {
                    GameTools.Wait(0.1f);
                    ScreenShake.ShakeXY(12f, 12f, 12, 0f, null);
                    shellBreakableTarget.ReceiveDamage(10f, 10, transform.position, transform.position, DamageType.Explosion);
                }
                else
				{
                    // Reflect
                    reflectVelocity(collision.contacts[0].normal);
                }
			}
            else
			{
                Damageable targetD = collision.transform.GetComponent<Damageable>();
                if (targetD)
                {
                    float speed = getSpeed();
                    // Raw speed is compared with 0.4 here, not a fraction of maxSpeed. Damage is 1
                    // plus speed / maxSpeed, so a hit at maxSpeed deals 2.
                    if (speed > 0.4f)
                    {
                        targetD.ReceiveDamage(1f + (speed / movement.maxSpeed), 10, transform.position, collision.contacts[0].point);
                    }
                }
                else
                {
                    // Reflect
                    int layer = collision.transform.gameObject.layer;
                    if (Globals.IsLayerSolid(layer))
                    {
                        reflectVelocity(collision.contacts[0].normal);
                    }
                }
			}
        }
    }

    private float getSpeed()
	{
        float speedN_parent = iceControl.GetVelocity().magnitude;
        float speedN_player = movement.GetVelocity().magnitude;
        if (speedN_parent > speedN_player)
        {
            return speedN_parent;
        }

        return speedN_player;
    }

    private void reflectVelocity(Vector3 n)
	{
        Vector3 newVel = iceControl.GetVelocity();
        // Vertical velocity is dropped before reflecting, and each bounce keeps 80% of the speed.
        newVel.y = 0;
        Vector3 nV = Vector3.Reflect(newVel, n) * 0.8f;
        movement.SetVelocity(nV);
        iceControl.SetVelocity(nV);
        iceControl.friction = 0.975f;
    }
}
