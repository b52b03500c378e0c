/*
 * Moves a platform through lift, drop, push and glide-home phases, and keeps a list of its floor
 * tiles for tile sucking, tile regeneration and player respawn points. Update picks the phase from
 * the up flag, tween (0 resting, 1 fully raised), waitToReturnTimer and returnTween. It then moves
 * the Rigidbody with MovePosition and MoveRotation along movingUpCurve or returnCurve. LiftUp and
 * Drop only flip the up flag, while Push hands the body to physics and arms a three second wait
 * before the glide home. The tile list is filled from tileRoot in Start and rebuilt by checkTiles
 * when a tile is sucked or on the first frame of a player drowning.
 */
using System.Collections.Generic;
using UnityEngine;

public class FrogFloorHinge : MonoBehaviour
{
    /// <summary>
    /// Its world position is the lift destination, and Update interpolates from startPos toward it
    /// by movingUpCurve(tween).
    /// </summary>
    public Transform upTransform;

    public Vector3 upRotationEuler;
    public AnimationCurve movingUpCurve;

    public float liftTime;
    public float dropTime;

    public ParticleSystem[] burstParticles;
    public TemporaryParticles[] dripParticles;
    public TemporaryParticles[] dustParticles;

    /// <summary>
    /// Particle attractors found in children. doParticleDust switches them on when a tile is
    /// sucked, and Drop switches them off; each entry is null-checked before use.
    /// </summary>
    private particleAttractorLinear[] pSuck;

    [Space]
    public Transform tileRoot;
    public GameObject tilePrefab;
    private FrogTile[] tiles;

    private Vector3 startPos;
    private Vector3 startRotationEuler;

    /// <summary>
    /// Extra Euler offset added to the lift rotation. Only x is used, as a wobble of up to one
    /// degree while fully raised.
    /// </summary>
    private Vector3 sineEuler;
    private float sine;
    /// <summary>
    /// Lift progress from 0 (resting) to 1 (at upTransform). It rises over liftTime seconds and
    /// falls over dropTime seconds.
    /// </summary>
    private float tween;

    /// <summary>
    /// Progress of the glide back to startPos after a push. Starting at 1 means no glide is
    /// pending.
    /// </summary>
    private float returnTween = 1;
    private bool up;

    // Start is called before the first frame update
    void Start()
    {
        startRotationEuler = transform.rotation.eulerAngles;
        startPos = transform.position;

        smasher = GetComponent<WaterSmasher>();
        pSuck = GetComponentsInChildren<particleAttractorLinear>();

        body = GetComponent<Rigidbody>();
        // All constraints are on, so collisions cannot move the platform until LiftUp or Push
        // loosens them.
        body.constraints = allStop;

        waterRimObj = waterRim.GetComponentInChildren<WaterEdgeGenerator>();

        spawnTiles();
    }

    /// <summary>
    /// Resets each inactive tile within radius of origin and adds it to activeTileList. The count
    /// also includes inactive tiles outside the radius, so the result is true only when no tile at
    /// all was inactive at the time of the call. FrogSeptre calls this with a growing radius until
    /// that happens.
    /// </summary>
    public bool RegenerateTiles(Vector3 origin, float radius)
    {
        int count = 0;
        for(int i = 0; i < tiles.Length; i++)
        {
            if(!tiles[i].IsActive())
            {
                count++;
                if(Vector3.Distance(tiles[i].transform.position, origin) < radius)
                {
                    tiles[i].Reset();
                    activeTileList.Add(tiles[i]);
                }
            }
        }

        return count <= 0;
    }

    public void RegenerateTiles()
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            if (!tiles[i].IsActive())
            {
                tiles[i].Reset();
                activeTileList.Add(tiles[i]);
            }
        }
    }

    [Header("Return")]
    public AnimationCurve returnCurve;
    /// <summary>
    /// Used by Push: height and tilt stay fixed while the platform slides in X and Z and spins
    /// about Y.
    /// </summary>
    private RigidbodyConstraints movingConstraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    /// <summary>
    /// Used by LiftUp: only vertical position is free.
    /// </summary>
    private RigidbodyConstraints liftingConstraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;

    private RigidbodyConstraints allStop = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
    /// <summary>
    /// Returns the body to scripted motion for the glide home and records the pose it glides from.
    /// Zeroing the velocities stops leftover drift from the push.
    /// </summary>
    private void startReturnToMainPosition()
    {
        body.isKinematic = true;
        returnStartPos = transform.position;
        returnStartRotation = transform.rotation;
        returnTween = 0;

        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
    }

    public float timeToReturnFully = 2;

    public GameObject waterRim;
    private WaterEdgeGenerator waterRimObj;

    private List<FrogTile> activeTileList = new List<FrogTile>();

    private WaterSmasher smasher;

    private Vector3 returnStartPos;
    private Quaternion returnStartRotation;
    // Update is called once per frame
    void Update()
    {
        // While the player is drowning, a respawn tile is picked every frame. Otherwise drown is
        // set, so the first drowning frame rebuilds the active tile list before picking.
        if (PlayerGlobal.instance.IsDrowning())
        {
            SetRespawnPos();
        }
        else
            drown = true;

        waterScale.x = waterScale.y = 1;
        // Water rim depth shrinks as the platform rises. With the curve at 0 the scale is 1; at 1
        // it is 0.4 + 0 * 0.6 = 0.4.
        waterScale.z = (0.4f + (1 - movingUpCurve.Evaluate(tween)) * 0.6f);
        waterRim.transform.localScale = waterScale;

        if (up)//Going up
        {
            // Early in the lift the water rim stops looping and recomputes its normals; the
            // landing restores the loop.
            if(tween > 0.1f && waterRimObj.loop)
            {
                waterRimObj.loop = false;
                waterRimObj.CalcNormals();
            }

            if(tween < 1)
            {
                sineEuler.x = sine = 0;
                
                tween += Time.deltaTime / liftTime;
                if (tween >= 1)
                {
                    tween = 1;
                }
            }
            else
            {
                // Once fully raised, sine falls by 2 per second, so sineEuler.x swings between -1
                // and 1 degree with a period of pi seconds.
                sine -= Time.deltaTime * 2;
                sineEuler.x = Mathf.Sin(sine) * 1;
            }

            Vector3 v = upTransform.position - startPos;
            Vector3 move = startPos + movingUpCurve.Evaluate(tween) * v;
            body.MovePosition(move);

            Vector3 v2 = upRotationEuler - startRotationEuler;
            body.MoveRotation(Quaternion.Euler(startRotationEuler + v2 * movingUpCurve.Evaluate(tween) + sineEuler));
        }
        else//on it's way down
        {
            if (tween > 0)
            {
                tween -= Time.deltaTime / dropTime;

                // The wobble eases back to zero while dropping, so the landing pose matches the
                // rest rotation.
                sineEuler.x = Mathf.Lerp(sineEuler.x, 0, Time.deltaTime * 2);

                // Landing effects fire once, because tween is clamped to 0 and the outer tween > 0
                // test fails on later frames.
                if (tween <= 0)
                {
                    smasher.Smash(1);



                    tween = 0;

                    ScreenShake.ShakeXY(8, 60, 30, 0, null);
                    waterRimObj.loop = true;
                    waterRimObj.CalcNormals();

                    doParticleBurst();

                     SoundEngine.Event("SwampKingPlatformDrop", this.gameObject);


                    body.constraints = allStop;
                    sineEuler.x = 0;

                    // Snaps the transform to the rest position; MovePosition below then targets
                    // startPos plus the curve value at tween 0.
                    transform.position = startPos;
                }

                Vector3 v = upTransform.position - startPos;
                Vector3 move = startPos + movingUpCurve.Evaluate(tween) * v;
                body.MovePosition(move);

                Vector3 v2 = upRotationEuler - startRotationEuler;
                body.MoveRotation(Quaternion.Euler(startRotationEuler + v2 * movingUpCurve.Evaluate(tween) + sineEuler));
            }
            else
            {
                // Only Push sets this timer. It counts down 3 seconds of free physics motion
                // before the glide home starts.
                if(waitToReturnTimer > 0)
                {
                    waitToReturnTimer -= Time.deltaTime;

                    if(waitToReturnTimer <= 0)
                    {
                        startReturnToMainPosition();
                    }
                }
                else//Check if position is off!
                {
                    if(returnTween < 1)//Lerp to startposition!
                    {
                        // Glides back over timeToReturnFully seconds. For example, with 2,
                        // returnTween grows by 0.5 per second and reaches 1 after 2 seconds, when
                        // all constraints are reapplied.
                        returnTween += Time.deltaTime / timeToReturnFully;

                        if (returnTween > 1)
                        {
                            returnTween = 1;
                            body.constraints = allStop;

                        }

                        Vector3 v = startPos - returnStartPos;
                        body.MovePosition(returnStartPos + v * returnCurve.Evaluate(returnTween));

                        body.MoveRotation(Quaternion.Lerp(returnStartRotation, Quaternion.Euler(startRotationEuler), returnCurve.Evaluate(returnTween)));
                    } 
                }
            }
        }
    }

    private float waitToReturnTimer;
    public void Push(Vector3 dir, float rotationalVelocity)
    {
        Debug.Log("Push");
        body.isKinematic = false;
        body.velocity = dir;
        // rotationalVelocity is in degrees per second about world up; 90 becomes about 1.57
        // radians per second.
        body.angularVelocity = Vector3.up * rotationalVelocity * Mathf.Deg2Rad;

        waitToReturnTimer = 3;

        body.constraints = movingConstraints;

    }

    private Vector3 waterScale;
    private Rigidbody body;

    public void LiftUp()
    {
        if (!up)
        {
            // The lift starts from wherever the platform now rests, which after a push may differ
            // from the Start position.
            startPos = transform.position;
            body.constraints = liftingConstraints;
            doParticleDrip();
            up = true;
        }
    }

    /// <summary>
    /// Starts the descent by clearing up. It then releases any tiles that are mid-suck and switches
    /// off the particle attractors.
    /// </summary>
    public void Drop()
    {
        if (up)
        {
            up = false;
        }

        for(int i = 0; i < activeTileList.Count; i++)
        {
            if (activeTileList[i].IsSucked())
            {
                activeTileList[i].CancelSuck();
            }
        }

        for (int i = 0; i < pSuck.Length; i++)
        {
            if (pSuck[i])
                pSuck[i].enabled = false;
        }
    }

    public void FrogDied()
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].CancelSuck();
        }
    }
    public void ParticleSlam()
    {
        doParticleBurst();
    }

    void doParticleBurst()
    {
        for (int i = 0; i < burstParticles.Length; i++)
        {
            burstParticles[i].Emit(100);
        }
    }

    void doParticleDrip()
    {
        for (int i = 0; i < dripParticles.Length; i++)
        {
            dripParticles[i].Emit(5);
        }
    }

    void doParticleDust()
    {
        for (int i = 0; i < pSuck.Length; i++)
        {
            if (pSuck[i])
                pSuck[i].enabled = true;
        }
        for (int i = 0; i < dustParticles.Length; i++)
        {
            dustParticles[i].Emit(2);
        }
    }

    void spawnTiles()
    {
        // Takes every FrogTile under tileRoot and lists each one as active regardless of its
        // state; checkTiles later filters them by IsActive.
        tiles = tileRoot.GetComponentsInChildren<FrogTile>();
        for(int i = 0; i < tiles.Length; i++)
        {
            activeTileList.Add(tiles[i]);
        }
    }

    public void SuckRandomTile(Transform toPoint)
    {
        // Forcing the rebuild means the random pick only sees tiles that are shown and not already
        // being sucked.
        checkTiles(true);

        Debug.Log("Suck tile: " + activeTileList.Count);
        int id = Random.Range(0, activeTileList.Count);
        activeTileList[id].StartSuck(toPoint);
        doParticleDust();
    }
    private bool drown;
    /// <summary>
    /// Rebuilds activeTileList from tileRoot when forced or when drown is set, then clears drown so
    /// the next non-forced call reuses the list.
    /// </summary>
    void checkTiles(bool force = false)
    {
        if (drown | force)
        {
            drown = false;
            tiles = tileRoot.GetComponentsInChildren<FrogTile>();
            activeTileList.Clear();
            for (int i = 0; i < tiles.Length; i++)
            {
                if(tiles[i].IsActive())
                    activeTileList.Add(tiles[i]);
            }
        }
    }

    public void SetRespawnPos()
    {
        Debug.Log("SetRespawnPos");
        checkTiles(false);

        // Integer Random.Range excludes the upper bound, so any index from 0 to Count - 1 can be
        // chosen.
        int id = Random.Range(0, activeTileList.Count);
        PlayerGlobal.instance.SetSafePos(activeTileList[id].transform.position);
    }
}
