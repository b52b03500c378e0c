/*
 * A forest spirit whose behaviour runs in FixedUpdate only when interactable. It registers with
 * ForestSpiritController, retrying each step until the controller exists, and unregisters on
 * destroy. Idle spirits with a rigidbody join the controller's conga once the player is within
 * interactChaseRange. In Conga a spirit drops out after 2 s away from its move point or out of the
 * player's sight, and becomes excited after standing still long enough. Feared spirits flee until
 * a random timer ends and then return to Idle. SetState applies the side effects of entering a
 * state.
 */
using UnityEngine;

public class ForestSpirit : MonoBehaviour {
    public bool peer;
    public bool sleep;
    public bool randomFace;
    public float cullRange = 70f;
    public float interactChaseRange = 6f;
    public enum SpiritState {
        Idle,
        Feared,
        Conga
    }

    public SpiritState state;
    public bool interactable;

    private Animator anim;
    private CharacterMovementControl movement;
    private AI_Pathfinder pathfinding;
    private float timer;
    private Vector3 fearVector;
    private bool fearStraightRun;

    public Renderer mainPetal;
    public Renderer otherPetal;
    public Renderer[] heads;

    private AILookAtIK lookIk;
    private float fearDelay;
    private float fearTimer;
    private float fearAnimTween;
    /// <summary>
    /// This is rerolled per spirit in Start, from the range happyWaitMin to happyWaitMax.
    /// </summary>
    private float maxHappyWait = 5f;
    public float happyWaitMin = 2.5f;
    public float happyWaitMax = 4f;
    private float superHappyTimer;
    private bool excited;
    private Rigidbody body;
    private bool didAddToList;
    private float cantSeeTimer;
    /// <summary>
    /// It stays 0 unless Anim_Head records another value; a negative value means every head is
    /// hidden.
    /// </summary>
    private int lastHeadState;
    private void OnDestroy() {
        if (ForestSpiritController.instance) {
            ForestSpiritController.instance.RemoveSpirit(this);
            // The conga entry is removed only if the spirit is in Conga when it is destroyed.
            if (state == SpiritState.Conga) {
                ForestSpiritController.instance.RemoveConga(this);
            }
        }
    }
    private void addToList() {
        if (ForestSpiritController.instance) {
            ForestSpiritController.instance.AddSpirit(this);
            // This is set only when the controller exists, so Start and FixedUpdate keep calling
            // addToList until registration succeeds.
            didAddToList = true;
        }
    }
    private void OnEnable() {
        // Re-enabling a spirit whose heads were all hidden picks a visible head again.
        if (lastHeadState < 0) {
            Anim_ShowRandomHead();
        }
        if (interactable) {
            // body is assigned in Start, so an OnEnable before Start skips this. Later re-enables
            // drop a Conga or Feared spirit back to Idle.
            if(body != null) {
                if (state == SpiritState.Conga || state == SpiritState.Feared) {
                    SetState(SpiritState.Idle);
                }
            }
        }
    }
    void Start () {
        if (!didAddToList) {
            addToList();
        }
        anim = GetComponent<Animator>();
        // This keeps the animator's parameters and state across disable and enable.
        anim.keepAnimatorControllerStateOnDisable = true;
        movement = GetComponent<CharacterMovementControl>();
        pathfinding = GetComponent<AI_Pathfinder>();
        lookIk = GetComponent<AILookAtIK>();
        lookIk.lookLerpSpeed = 5f;
        maxHappyWait = Random.Range(happyWaitMin, happyWaitMax);
        checkAnims();
        if (movement) {
            movement.SetDefaultRotationOffset(0f);
            movement.SetShouldUpdateRotation(false);
        }
        Anim_SetPetalState(1);

        if (randomFace) {
            Anim_ShowRandomHead();
        }

        body = GetComponent<Rigidbody>();
        // A random playback rate from 0.5 to 1 keeps nearby spirits out of step.
        anim.SetFloat("anim_speed", Random.Range(0.5f, 1f));
    }

    private float speed;
    private void FixedUpdate () {
        if (!didAddToList) {
            addToList();
        }
        if (interactable) {
            // diff is a field shared with MoveTo; here it holds the offset to the player.
            diff = PlayerGlobal.instance.transform.position - transform.position;
            switch (state) {
                case SpiritState.Idle:
                    anim.SetFloat("speed", 0f);
                    // After a fear, fearAnimTween falls from 1 at 1/3 per second, so about 3 s of
                    // cooldown. While it lasts, rotation is driven from -fearVector and joining
                    // the conga is blocked.
                    if (fearAnimTween > 0f) {
                        Debug.Log("ForestSpirit feared: " + fearAnimTween);
                        fearAnimTween -= UnityEngine.Time.fixedDeltaTime / 3f;
                        anim.SetFloat("fear", 0f);
                        if (movement) {
                            movement.UpdateRotation(Time.fixedDeltaTime * 5.0f, -fearVector, 180f);
                        }
                        if (PlayerGlobal.instance.IsSlashing() && interactable) {
                            GetFeared();
                        }
                    }
                    else if (interactable && body != null && diff.magnitude < interactChaseRange) {
                        Debug.Log("ForestSpirit start conga ");
                        if (ForestSpiritController.instance) {
                            ForestSpiritController.instance.AddConga(this);
                            SetState(SpiritState.Conga);
                        }
                    }
                    break;
                case SpiritState.Feared:
                    updateFear();
                    break;
                case SpiritState.Conga:
                    // Moving faster than 0.5 again clears the excited pose and restores the look
                    // IK.
                    if (speed > 0.5f && excited) {
                        lookIk.SetMasterWeight(1f);
                        excited = false;
                        anim.SetBool("excited", false);
                        Anim_ShowRandomHead();
                    }
                    // Being more than 12 units from the last MoveTo target, or blocked from seeing
                    // the player, counts toward cantSeeTimer. More than 2 s of this in a row
                    // leaves the conga.
                    if (Vector3.Distance(movingPoint, transform.position) > 12f || !canSeePoint(PlayerGlobal.instance.transform.position)) {
                        superHappyTimer = 0f;
                        cantSeeTimer += Time.fixedDeltaTime;
                        if (cantSeeTimer > 2f) {
                            if (ForestSpiritController.instance) {
                                ForestSpiritController.instance.RemoveConga(this);
                            }
                            SetState(SpiritState.Idle);
                        }
                    }
                    else {
                        cantSeeTimer = 0f;
                        // Standing under speed 0.5 builds up superHappyTimer. With maxHappyWait 3,
                        // three still seconds show head 1 and set the excited pose.
                        if (speed < 0.5f) {
                            superHappyTimer += Time.fixedDeltaTime;
                            if (superHappyTimer >= maxHappyWait && !excited) {
                                lookIk.SetMasterWeight(0f);
                                Anim_Head(1);
                                anim.SetBool("excited", true);
                                excited = true;
                            }
                        }
                        else {
                            superHappyTimer = 0f;
                        }
                    }
                    break;
            }
        }
    }

    void SetState(SpiritState s) {
        // Entering the current state again is a no-op, so its timers and fearVector are not
        // rerolled.
        if (state == s) return;
        state = s;
        switch (state) {
            case SpiritState.Feared:
                fearTimer = Random.Range(3f, 6f);
                // This is the direction to the player turned by a random whole-degree yaw. The int
                // overload gives -90 to 89 degrees.
                fearVector = Quaternion.Euler(0f, Random.Range(-90, 90), 0f) * (PlayerGlobal.instance.transform.position - transform.position);
                timer = 4f;
                lookIk.SetMasterWeight(0f);
                fearStraightRun = true;
                // The fear animation starts 0.2 to 0.8 s after entering Feared; see updateFear.
                fearDelay = Random.Range(0.2f, 0.8f);
                break;
            case SpiritState.Conga:
                lookIk.SetMasterWeight(1f);
                superHappyTimer = 0f;
                break;
            case SpiritState.Idle:
                lookIk.SetMasterWeight(1f);
                break;
        }
    }
    public void GetFeared() {
        // An interactable spirit is scared only out of Conga, and it also gets faster movement
        // (max speed 18, acceleration 1.5). A non-interactable spirit enters Feared from Idle or
        // Conga.
        if (interactable) {
            if (state == SpiritState.Conga) {
                SoundEngine.Event("ForestSpirit_Scared", gameObject);
                SetState(SpiritState.Feared);
                if (movement) {
                    movement.maxSpeed = 18f;
                    movement.acceleration = 1.5f;
                }
            }
        }
        else {
            Debug.Log("FEARED");
            SetState(SpiritState.Feared);
        }
    }

    public void GetFearedInstant() {
        // Unlike GetFeared, this skips the delay, plays the fear animation at once and uses a
        // shorter 2 to 4 s timer.
        if (state == SpiritState.Conga) {
            SetState(SpiritState.Feared);
            fearTimer = Random.Range(2f, 4f);
            timer = 4f;
            fearDelay = 0f;
            anim.SetTrigger("feared");
            fearAnimTween = 1f;
            anim.SetFloat("fear", fearAnimTween);
            anim.SetBool("excited", false);
        }
    }

    public void Anim_SetPetalState(int value) {
        if (value == 1) {
            mainPetal.enabled = true;
            otherPetal.enabled = false;
        }
        else {
            mainPetal.enabled = false;
            otherPetal.enabled = true;
        }
    }

    private void updateFear() {
        if (fearDelay > 0f) {
            fearDelay -= Time.fixedDeltaTime;
            // The fear animation starts only on the step where the delay crosses zero.
            if (fearDelay <= 0f) {
                anim.SetTrigger("feared");
                fearAnimTween = 1f;
                anim.SetFloat("fear", fearAnimTween);
                anim.SetBool("excited", false);
            }
        }
        if (interactable) {
            // fearStraightRun is set on entering Feared. The flee target is then always 3 units
            // along -fearVector, and passing false faces the spirit along its movement.
            if (fearStraightRun) {
                
                MoveTo(transform.position - fearVector.normalized * 3f, false);
            }
            else {
                diff = PlayerGlobal.instance.transform.position - transform.position;
                MoveTo(transform.position - diff.normalized * 3f, false);
            }
        }
        if (fearTimer > 0f) {
            fearTimer -= Time.deltaTime;
        }
        else {
            SoundEngine.Event("ForestSpirit_Look", gameObject);
            anim.SetTrigger("unfear");
            SetState(SpiritState.Idle);
        }
    }

    private void checkAnims() {
        if (sleep) {
            anim.SetBool("sleep", true);
        }
        else {
            anim.SetBool("sleep", false);
        }

        if (peer) {
            anim.SetBool("peer", true);
        }
        else {
            anim.SetBool("peer", false);
        }
    }

    /// <summary>
    /// Every head is hidden first, then one is shown if the index is valid. An out-of-range value
    /// such as -1 leaves them all hidden but is still recorded.
    /// </summary>
    public void Anim_Head(int value) {
        lastHeadState = value;
        for (int i = 0; i < heads.Length; i++) {
            heads[i].enabled = false;
        }
        if (value >= 0 && value < heads.Length) {
            heads[value].enabled = true;
        }
    }

    public void Anim_ShowRandomHead() {
        // The int overload excludes the upper bound, so the index is 0 to Length-1. With no heads
        // it gives 0, which Anim_Head ignores.
        Anim_Head(Random.Range(0, heads.Length));
    }

    Vector3 diff;
    private Vector3 movingPoint;
    /// <summary>
    /// The spirit steers only toward a visible point. Within 1 unit it brakes by 0.9 per call. The
    /// horizontal speed is stored for the Conga checks, and the spirit faces the player or the move
    /// direction depending on player.
    /// </summary>
    public void MoveTo(Vector3 p, bool player = true) {
        if (movement != null) {
            diff = p - transform.position;
            movingPoint = p;
            if (canSeePoint(p)) {
                if (diff.magnitude > 1f) {
                    movement.TakeMovementInput(diff.normalized);
                }
                else {
                    movement.MultiplyVelocity(0.9f);
                }
            }
            Vector3 vel = movement.GetVelocity();
            vel.y = 0f;
            speed = vel.magnitude;
            anim.SetFloat("speed", vel.magnitude);
            if (player) {
                movement.UpdateRotation(Time.fixedDeltaTime * 5.0f, -(PlayerGlobal.instance.transform.position - transform.position).normalized, 180f);
            }
            else {
                movement.UpdateRotation(Time.fixedDeltaTime * 5.0f, -diff.normalized, 180f);
            }            
        }
    }

    private bool canSeePoint(Vector3 p) {
        Vector3 diff = p - transform.position;
        // The line runs one unit above both ends against the solid layers, and any hit counts as
        // blocked.
        if (Physics.Linecast(transform.position + Vector3.up, p + Vector3.up, Globals.instance.solidLayers)) {
            return false;
        }
        return true;
    }

    public void PlaySound(string id) {
        SoundEngine.Event(id, gameObject);
    }
}
