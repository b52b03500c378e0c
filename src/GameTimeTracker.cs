/*
 * Keeps one static instance that adds the fixed time step to a running total; GetTime reads that
 * total and SetTime replaces it.
 */
using UnityEngine;

public class GameTimeTracker : MonoBehaviour
{
    public static GameTimeTracker instance;

    private float totalTime;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
       if(instance == this)
       {
            instance = null;
       }
    }

    private void Start()
    {
        
    }

    public void SetTime(float value)
    {
        Debug.Log("Setting GameTime: " + value);
        totalTime = value;
    }

    public float GetTime()
    {
        return totalTime;
    }

    private void FixedUpdate()
    {
        // Runs in physics steps, so the total stops growing while time scale is zero.
        totalTime += Time.fixedDeltaTime;
    }
}
