/*
 * A root that chases a target and then erupts. Chase ramps its allowed speed from 0 to maxSpeed
 * over accelTime, then after maxTime more seconds moves to PrepAttack. PrepAttack waits out
 * pauseTime, stops the particles and shakes the screen. Attack raises rootModel to rootHighPos in
 * 0.05 s and after 2 s fires three bullets. Return lowers the model over 0.5 s and destroys the
 * object. Idle does nothing.
 */
using UnityEngine;

public class RootAttack : MonoBehaviour {
    private enum RootState {
        Idle,
        Chase,
        PrepAttack,
        Attack,
        Return
    }
    public float friction;
    public float maxSpeed;
    public float acceleration;
    public float pauseTime;

    private RootState state;
    private float useMaxSpeed;
    private float timer;
    private float secondTimer;
    private bool finished;

    public Transform rootModel;
    public Vector3 rootHighPos;
    private float rootTimer;

    private Transform trackTransform;
    private Vector3 velocity;
    public float accelTime = 2f;
    public float maxTime = 5f;
    public GameObject bulletPrefab;
    private ParticleSystem particles;

	void Start () {
        particles = GetComponentInChildren<ParticleSystem>();
        state = RootState.Chase;
    }
	
	void FixedUpdate () {
        switch (state) {
            case RootState.Chase: chase(); break;
            case RootState.PrepAttack: prepAttack(); break;
            case RootState.Attack: updateAttack(); break;
            case RootState.Return: updateReturn(); break;
        }
    }

    /// <summary>
    /// Each new state starts with timer at 0. secondTimer and rootTimer are not reset here.
    /// </summary>
    void setState(RootState newState) {
        timer = 0f;
        state = newState;
    }

    void chase() {
        // timer is the fraction of the speed ramp. With accelTime 2, after 0.5 s useMaxSpeed is
        // 0.25 of maxSpeed.
        timer += Time.fixedDeltaTime / accelTime;
        if (timer >= 1.0f) {
            timer = 1f;
            secondTimer += Time.fixedDeltaTime;
            if (secondTimer >= maxTime) {
                setState(RootState.PrepAttack);
            }
        }
        useMaxSpeed = timer * maxSpeed;
        // Without SetTracking, or once the target is destroyed, the root follows the player.
        if (trackTransform == null) {
            trackTransform = PlayerGlobal.instance.transform;
        }
        Vector3 diff = (trackTransform.position - transform.position);
        
        // A fixed acceleration is added each step and clamped to the ramped limit. Friction scales
        // the result afterwards, so a friction below 1 keeps the real speed under useMaxSpeed.
        velocity += diff.normalized * acceleration;
        if (velocity.magnitude > useMaxSpeed) {
            velocity = velocity.normalized * useMaxSpeed;
        }
        velocity *= friction;
        transform.position += velocity * Time.fixedDeltaTime;
    }

    public void SetTracking(Transform t) {
        trackTransform = t;
    }

    void prepAttack() {
        if (pauseTime > 0f) {
            pauseTime -= Time.fixedDeltaTime;
        }
        // A pauseTime already at 0 or below moves to Attack on the first prep step.
        if (pauseTime <= 0f) {
            particles.Stop();
            ScreenShake.ShakeXY(4f, 20f, 12, 0f);
            setState(RootState.Attack);
        }
    }

    void updateAttack() {
        timer += Time.fixedDeltaTime;
        float riseTime = 0.05f;
        // rootTimer reaches 1 after 0.05 s, so the root snaps up within a few physics steps.
        rootTimer += Time.fixedDeltaTime / riseTime;
        if (rootTimer >= 1f) {
            rootTimer = 1f;
            
        }
        rootModel.transform.localPosition = Vector3.Lerp(Vector3.zero, rootHighPos, rootTimer);
        // The bullets fire 2 s after Attack began, as Return starts.
        if (timer >= 2) {
            setState(RootState.Return);
            shootBullets();
        }
    }
    void updateReturn() {
        timer += Time.fixedDeltaTime / 0.5f;
        // The timer is divided by 0.5 s, so lowering takes half a second.
        rootModel.transform.localPosition = Vector3.Lerp(rootHighPos, Vector3.zero, timer);
        if (timer >= 1) {
            //kill self
            Destroy(gameObject);
        }
    }

    void shootBullets() {
        float max = 3f;
        // With max at 3, the bullets go out at 0, 120 and 240 degrees of yaw.
        for (float i = 0; i < max; i++) {
            shootSingleBullet(360f * (i / max));
        }
        SoundEngine.Event("PlantBurrowerFire", gameObject);
    }

    void shootSingleBullet(float angle) {
        Quaternion rot = Quaternion.Euler(0f, angle, 0f);
        Vector3 dir = rot * Vector3.forward;
        // Each bullet spawns one unit up and two units out along its direction, rotated to face
        // that way.
        GameObject obj = GameObject.Instantiate(bulletPrefab, transform.position + Vector3.up + dir * 2f, rot);
        obj.GetComponent<Bullet>().Shoot(dir);
    }
}
