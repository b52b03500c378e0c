/*
 * Holds an enemy hanging in place until its lock opens, then plays a jump arc to targetSpawnPoint
 * and hands control to the scripts in reactivate. Those scripts are disabled on the first Update.
 * doUnlock starts the delay and the jump, and the jump ends in activateScripts, which makes the
 * enemy hostile and disables this component.
 */
using UnityEngine;

public class HangingStart : BaseLock
{
    public MonoBehaviour[] reactivate;
    public AnimationCurve jumpTween;
    public Transform targetSpawnPoint;
    public float delayStart;

    private float timer = 0;
    private Vector3 startPos;
    private bool triggeredFlag = false;
    private Vector3 difference;
    private Animator anim;
    private bool init = false;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        startPos = transform.position;
        difference = targetSpawnPoint.position - startPos;

        anim = GetComponentInChildren<Animator>();
        anim.SetBool("hang", true);
    }

    // Update is called once per frame
    protected override void Update()
    {
        // Disabling happens on the first Update rather than in Start, so the listed scripts have
        // already run their own Start; base.Update is skipped that frame.
        if (!init)
        {
            init = true;
            for (int i = 0; i < reactivate.Length; i++)
            {
                reactivate[i].enabled = false;
            }
            return;
        }
        base.Update();
        if (triggeredFlag)
        {
            if (delayStart > 0)
            {
                // delayStart is consumed in place, so the delay happens only once.
                delayStart -= Time.deltaTime;
                return;
            }

            if(timer < 1)
            {
                // At 1.8 per second the jump lasts about 0.56 s. For example, at timer 0.5 the
                // enemy is halfway along the straight line plus 5 × jumpTween(0.5) up.
                timer += Time.deltaTime * 1.8f;
                if(timer >= 1)
                {
                    timer = 1;
                    // This runs before the final position write below, which places the enemy at
                    // the target plus 5 × jumpTween(1).
                    activateScripts();
                }

                transform.position = startPos + (difference * timer) + Vector3.up * jumpTween.Evaluate(timer) * 5.0f;
            }
        }
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        triggeredFlag = true;
        anim.SetBool("hang", false);
    }

    private void activateScripts()
    {
        ScreenShake.ShakeY(10, 6, 0);
        for (int i = 0; i < reactivate.Length; i++)
        {
            reactivate[i].enabled = true;
        }
        AI_Brain brain = GetComponent<AI_Brain>();
        if (brain)
        {
            brain.BecomeHostile();
        }
        GetComponent<Rigidbody>().isKinematic = false;
        this.enabled = false;
    }
}
