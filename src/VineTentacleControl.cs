/*
 * Coordinates a set of vines. Each vine's object is activated after its own random delay of 0.1 to
 * 1 s. In Slam state the vines attack in turn, one every timeBetweenSlams seconds. StartRooting
 * starts the root animation on every vine. The query methods count vines that report rooted or
 * injured.
 */
using UnityEngine;

public class VineTentacleControl : MonoBehaviour {
    private enum VineState {
        Idle,
        Slam,
        Root,
        Swipe
    }
    public VineTentacle[] vines;

    public float timeBetweenSlams;

    private float timer;
    private int slamIndex;
    private VineState state;
    private float[] waitValues;
    private int rootCount;

    void Start () {
        // waitValues runs in step with vines, one delay per vine.
        waitValues = new float[vines.Length];
        for(int i = 0; i < waitValues.Length; i++) {
            waitValues[i] = Random.Range(0.1f, 1f);
        }
	}

    private void checkWaits() {
        for (int i = 0; i < waitValues.Length; i++) {
            // Only positive delays count down, so each vine is activated once.
            if (waitValues[i] > 0f) {
                waitValues[i] -= Time.fixedDeltaTime;
                if (waitValues[i] <= 0f) {
                    vines[i].gameObject.SetActive(true);
                }
            }
        }
    }

    void FixedUpdate () {
        // The timer counts down in every state.
        if (timer > 0f) {
            timer -= Time.fixedDeltaTime;
        }
        checkWaits();
        switch (state) {
            case VineState.Slam:
                updateSlams();
                break;
        }
	}

    private void updateSlams() {
        // A timer already at 0 fires a slam at once. With timeBetweenSlams 1.5 and three vines,
        // vines 0, 1 and 2 attack at 0, 1.5 and 3 s, then vine 0 again at 4.5 s.
        if (timer <= 0f) {
            doSlam();
            timer = timeBetweenSlams;
        }
    }
    private void doSlam() {
        vines[slamIndex].StartAttack();
        // The index wraps to 0 after the last vine.
        slamIndex++;
        if (slamIndex >= vines.Length) {
            slamIndex = 0;
        }
    }

    public void StartSlams() {
        state = VineState.Slam;
    }

    public void EndSlams() {
        state = VineState.Idle;
    }

    public void StartRooting() {
        Debug.Log("STart Rooting vines");
        // While in Root, a repeat call does not replay the sound or restart the vines.
        if (state != VineState.Root) {
			SoundEngine.Event("PlantVineDig", gameObject);
            rootCount = 0;
            timer = 3f;
            state = VineState.Root;
            for(int i = 0; i < vines.Length; i++) {
                vines[i].StartRoot();
            }
        }
    }

    /// <summary>
    /// The state stays Root, so StartRooting is ignored until StartSlams or EndSlams changes the
    /// state.
    /// </summary>
    public void EndRooting() {
        for (int i = 0; i < vines.Length; i++) {
            vines[i].EndRoot();
        }
    }

    public int GetRootCount() {
        int count = 0;
        for(int i = 0; i < vines.Length; i++) {
            if (vines[i].IsRooted()) {
                count++;
            }
        }
        return count;
    }

    public bool IsFullyRooted() {
        // Every vine must report rooted. An empty array counts as fully rooted, since 0 >= 0.
        return GetRootCount() >= vines.Length;
    }

    public void IncRootCount() {
        rootCount++;
    }
    
    public int VineCount() {
        return vines.Length;
    }

    public bool AllInjured() {
        int count = 0;
        for(int i =0; i < vines.Length; i++) {
            if (vines[i].IsInjured()) {
                count++;
            }
        }
        // As with rooting, every vine must be injured, and an empty array returns true.
        return count >= vines.Length;
    }

    public void HealVines() {
        for(int i = 0; i < vines.Length; i++) {
            vines[i].UnInjure();
        }
    }
}
