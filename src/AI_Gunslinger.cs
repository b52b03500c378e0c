/*
 * Drives a ranged enemy that keeps its distance from the player and fires from up to six
 * extendable arms. Each physics step, FixedUpdate picks movement: it backs off to orbitDistance
 * from the last known player position, or circles the live player once far enough away. It also
 * runs a countdown timer that switches between firing while the player is visible and reloading
 * one round at a time. Firing does not spawn a bullet directly: shootRandom and shootOffset mark
 * the next arm as prepared and fix its aim, and updateArms in LateUpdate extends that arm, shows
 * its laser and later calls shoot, which is where ammo is spent. armIndex counts arms still free
 * to prepare, while ammo counts rounds not yet fired, so the two differ while arms are extending.
 */
using UnityEngine;
using Pathfinding;

public class AI_Gunslinger : AI_Wanderer
{
    public GameObject bulletPrefab;
    public Transform[] arms;
    public float orbitDistance = 12;
    public float reloadTime = 0.8f;


    /// <summary>
    /// Per-arm state is indexed like arms and sized for six, so arms must hold no more than six
    /// entries.
    /// </summary>
    private bool[] armPrep = new bool[6];
    /// <summary>
    /// An arm's charge grows by 10 per second while prepared; the visible extension clamps at 1 and
    /// the shot fires at 6.
    /// </summary>
    private float[] scale = new float[6];
    private float[] angleOffset = new float[6];
    private float[] startAngle = new float[6];
    private GenericLaserSight[] lasers = new GenericLaserSight[6];
    private AI_Hunter hunter;

    private float toleranceDistance = 2;
    private bool isReloading;
    private int maxAmmo = 6;
    private float maxSpeed;
    private FleePath fleePath;
    private ShotType shotType;
    private bool tracking;
    private int shotCount;
    private int ammo = 6;
    /// <summary>
    /// The next arm to prepare is armIndex - 1, so arms are used from the last down to index 0;
    /// reloading counts it back up.
    /// </summary>
    private int armIndex = 6;
    private float shootTimer = 2;
    private float timePerShot = 2.0f;
    private Vector3 targetRunPoint;
    private bool otherRunDestination;

    private float speedMultiplier = 1;
    private float burstMulti = -1;

    private enum ShotType
    {
        None,
        Burst
    }
    private bool generatingPath;

    protected override void Start()
    {
        base.Start();
        shotType = ShotType.None;
        hunter = GetComponent<AI_Hunter>();
        maxSpeed = control.maxSpeed;

        for (int i = 0; i < arms.Length; i++)
        {
            lasers[i] = arms[i].GetComponentInChildren<GenericLaserSight>();
        }

        // Because armIndex starts at 6, this also sets up a three-shot burst as the first attack.
        endReload();
    }

    private void FixedUpdate()
    {
        // Recovers by one per second after a shot sets it to 0.3.
        if (speedMultiplier < 1)
        {
            speedMultiplier += Time.fixedDeltaTime;
        }
        if ((transform.position - hunter.GetLastKnownPlayerPosition()).magnitude < orbitDistance)
        {
            runAway();
        }
        else
        {
            orbitPlayer();
        }
        // When the timer runs out, one action happens this step: load a round, fire, or begin
        // reloading. If the player is hidden and ammo is full, none applies and the check repeats
        // every step.
        if(shootTimer < 0)
        {
            // Each pass restores one round and one arm, then waits reloadTime before the next.
            if (isReloading)
            {
                shootTimer = reloadTime;
                ammo++;
                armIndex++;
                if (ammo >= maxAmmo)
                {
                    endReload();
                }
                return;
            } else if( ammo > 0)
            {
                // Aims at a point one unit above the player's origin. Without line of sight, a
                // partly used magazine triggers an early reload.
                if (pathfinder.CanSeePoint(PlayerGlobal.instance.transform.position + Vector3.up))
                {
                    speedMultiplier = 0.3f;
                    switch (shotType)
                    {
                        case ShotType.None:
                            shootRandom(10);
                            break;
                        case ShotType.Burst:
                            shootOffset(30);
                            break;
                    }
                    // Counts down the burst's shots; reaching zero switches back to single shots
                    // at one per second.
                    if (shotCount > 0)
                    {
                        shotCount--;
                        if(shotCount <= 0)
                        {
                            endShot();
                        }
                    }
                    shootTimer = timePerShot;
                    return;
                }
                else if(ammo < maxAmmo)
                {
                    startReload();
                    return;
                }
            } else
            {
                startReload();
                return;
            }
        }
        else
        {
            shootTimer -= Time.fixedDeltaTime;
        }
    }

    private void LateUpdate()
    {
        updateArms();
    }

    /// <summary>
    /// Reloading slows movement to 20 percent and cancels any burst in progress.
    /// </summary>
    private void startReload()
    {
        isReloading = true;
        control.maxSpeed = maxSpeed * 0.2f;
        endShot();
    }

    private void endReload()
    {
        isReloading = false;
        control.maxSpeed = maxSpeed;

        // A burst follows a reload only if at least five arms are free to prepare when it ends.
        if (armIndex >= 5)
        {
            startBurst();
        }
    }

    private void startBurst()
    {
        burstMulti = -1;
        // Burst shots are 0.2 s apart instead of the 1 s that endShot sets for single shots.
        timePerShot = 2 * 0.1f;
        shotCount = 3;
        shotType = ShotType.Burst;
    }

    private void endShot()
    {
        shotType = ShotType.None;
        timePerShot = 1;
    }

    private void updateArms()
    {
        Vector3 dir = PlayerGlobal.instance.transform.position - transform.position;
        dir.Normalize();
        // Atan2(x, z) gives a yaw in degrees measured from +Z toward +X, the same convention as
        // the Y angle of Quaternion.Euler.
        float playerAngle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

        for (int i = 0; i < arms.Length; i++)
        {
            if (armPrep[i])
            {
                lasers[i].gameObject.SetActive(true);
                // At 10 per second, the arm is fully extended after 0.1 s and fires at 6, 0.6 s
                // after being prepared.
                scale[i] += Time.deltaTime / 0.1f;
                float curScale = scale[i];
                if (curScale >= 6)
                {
                    // The shot travels along -forward, which the +180 in the arm rotation below
                    // turns toward the aimed angle.
                    shoot(-arms[i].forward);
                    armPrep[i] = false;
                }
                if(curScale >= 1)
                {
                    curScale = 1;
                }

                if(arms[i].localScale.z < 1)
                {
                    arms[i].localScale = new Vector3(1, 1, curScale);
                }
            }
            else
            {
                lasers[i].gameObject.SetActive(false);

                // After firing, charge falls from 6 at 10 per second, so the arm stays extended
                // for 0.5 s before it starts retracting.
                if (scale[i] > 0)
                {
                    scale[i] -= Time.deltaTime / 0.1f;
                }
                float curScale = scale[i];
                if (curScale <= 1)
                {
                    arms[i].localScale = new Vector3(1, 1, curScale);
                }
            }
            // With tracking off, the arm keeps the player angle captured when it was prepared,
            // plus its offset.
            if (tracking)
            {
                arms[i].rotation = Quaternion.Euler(0, playerAngle + angleOffset[i] + 180, 0);
            }
            else
            {
                arms[i].rotation = Quaternion.Euler(0, startAngle[i] + angleOffset[i] + 180, 0);
            }
        }
    }

    private void runAway()
    {
        // The default target is orbitDistance from the last known player position, on the far side
        // of this enemy. For example, with the player at the origin, the enemy at (0,0,5) and
        // orbitDistance 12, the target is (0,0,12).
        if (!otherRunDestination)
        {
            targetRunPoint = hunter.GetLastKnownPlayerPosition() - transform.position;
            targetRunPoint = hunter.GetLastKnownPlayerPosition() - targetRunPoint.normalized * orbitDistance;
        }

        // This check runs every step, so a detour point that becomes hidden is replaced too.
        if (!pathfinder.CanSeePoint(targetRunPoint))
        {
            otherRunDestination = true;
            Debug.Log("FIND NEW RUN TARGET");
            targetRunPoint = findNewTargetPoint();
        }

        // Reaching a detour point clears the flag, so the default target is recomputed next step.
        if((Vector3.Distance(targetRunPoint, transform.position) < toleranceDistance))
        {
            otherRunDestination= false;
        }

        pathfinder.MoveToPoint(targetRunPoint, toleranceDistance);
    }

    private void orbitPlayer()
    {
        // Stepping three units along the perpendicular each step moves the enemy sideways around
        // the live player, not its last known position.
        Vector3 dir = transform.position - PlayerGlobal.instance.transform.position;
        dir.Normalize();
        Vector3 orbitDir = Quaternion.Euler(0, 90, 0) * dir;
        pathfinder.MoveToPoint(transform.position + orbitDir * 3, 1);
    }

    private Vector3 findNewTargetPoint()
    {
        Vector3 dir = transform.position - hunter.GetLastKnownPlayerPosition();
        dir.Normalize();
        
        // Tries directions away from the player at 0, then ±20, ±40 and so on up to ±160 degrees,
        // testing -j before +j. The first ray from eye height that travels orbitDistance without
        // hitting solidLayers gives the point.
        for(float j = 0; j < 180; j += 20)
        {
            Vector3 newDir = Quaternion.Euler(0, -j, 0) * dir;
            if (!Physics.Raycast(transform.position + eyeLine, newDir, out RaycastHit hit, orbitDistance, Globals.instance.solidLayers))
            {
                return newDir * orbitDistance + transform.position + eyeLine;
            }
            newDir = Quaternion.Euler(0, j, 0) * dir;
            if (!Physics.Raycast(transform.position + eyeLine, newDir, out hit, orbitDistance, Globals.instance.solidLayers))
            {
                return newDir * orbitDistance + transform.position + eyeLine;
            }
        }

        // With no clear direction, the enemy stays in place.
        return transform.position;
    }

    private void shootRandom(float angleRange = 0)
    {
        float rounds = 0;
        if (angleRange > 0)
        {
            // Single shots are scattered by up to 10 degrees either side.
            rounds = Random.Range(-angleRange, angleRange);
        }

        Vector3 dir = PlayerGlobal.instance.transform.position - transform.position;
        dir.Normalize();

        float playerAngle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        startAngle[armIndex - 1] = playerAngle;
        armPrep[armIndex - 1] = true;

        angleOffset[armIndex - 1] = rounds;
        armIndex--;
    }

    private void shootOffset(float angleRange = 0)
    {
        armPrep[armIndex - 1] = true;
        
        Vector3 dir = PlayerGlobal.instance.transform.position - transform.position;
        dir.Normalize();

        float playerAngle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        startAngle[armIndex - 1] = playerAngle;
        // burstMulti steps through -1, 0 and 1 over a three-shot burst, giving offsets of -30, 0
        // and +30 degrees.
        angleOffset[armIndex - 1] = angleRange * burstMulti;
        Debug.Log("SHOOT OFFSET: " + angleRange * burstMulti);
        burstMulti++;

        armIndex--;
    }

    private void shoot(Vector3 vec)
    {
        float playerAngle = Mathf.Atan2(vec.x, vec.z) * Mathf.Rad2Deg;

        // The bullet spawns 2 units up and 2 units along the shot direction, facing it.
        Bullet bullet = Instantiate(bulletPrefab, transform.position + (Vector3.up * 2) + vec * 2, Quaternion.Euler(0, playerAngle, 0)).GetComponent<Bullet>();
        if (bullet)
        {
            bullet.Shoot(vec, 1);
        }
        // Ammo is spent here even when the prefab has no Bullet component.
        ammo--;
    }
}
