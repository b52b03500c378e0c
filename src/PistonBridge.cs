/*
 * Moves a row of pistons one after another between their starting positions and the height of
 * lowPoint, driven by two keys. Each piston has its own progress value from 0 (start) to 1
 * (lowered), eased through tweenCurve, and only y changes. While raiseKey is unlocked the pistons
 * rise and are re-enabled, and this takes priority over dropKey. While dropKey is unlocked they
 * lower, and each piston is hidden once it arrives.
 */
using UnityEngine;

public class PistonBridge : MonoBehaviour
{
    public BaseKey dropKey;
    public BaseKey raiseKey;
    public AnimationCurve tweenCurve;
    public Transform[] pistons;
    float[] pistonsTween;
    public Transform lowPoint;
    public float movementTime;
    public float timeBetweenPistons;
    float tween;
    public float unlockDelay;
    float timer;
    Vector3[] pistonStartPos;
    Vector3 temp;

    void Start()
    {
        pistonStartPos = new Vector3[pistons.Length];
        pistonsTween = new float[pistons.Length];
        for (int i = 0; i < pistons.Length; i++)
        {
            pistonStartPos[i] = pistons[i].position;
        }
    }

    bool didStart = false;
    public Transform safePointForce;
    void Update()
    {
        if (raiseKey.IsUnlocked()) 
        {
            for (int i = 0; i < pistons.Length; i++)
            {
                if (!pistons[i].gameObject.activeSelf)
                {
                    pistons[i].gameObject.SetActive(true);

                }
                if (pistonsTween[i] > 0)
                {
                    // This is the stagger for rising: the loop stops at the first piston still
                    // above 1 - timeBetweenPistons, so later pistons neither move nor get
                    // re-enabled this frame.
                    pistonsTween[i] -= Time.deltaTime / movementTime;
                }
                if (pistonsTween[i] > 1f - timeBetweenPistons)
                {

                    break;
                }
            }     
            
            for (int i = 0; i < pistons.Length; i++)
            {
                temp = pistonStartPos[i];
                temp.y = lowPoint.position.y;
                pistons[i].position = Vector3.Lerp(pistonStartPos[i], temp, tweenCurve.Evaluate(pistonsTween[i]));
            }  
        }              
        else if (dropKey.IsUnlocked())
        {
            // Runs once per component lifetime, on the first dropping frame with a player present,
            // and moves the player's safe position to safePointForce if one is set.
            if (!didStart && PlayerGlobal.instance != null)
            {
                didStart = true;
                if (safePointForce)
                {
                    PlayerGlobal.instance.SetSafePos(safePointForce.position);
                }
            }
            for (int i = 0; i < pistons.Length; i++)
            {
                if (pistonsTween[i] < 1f)
                {
                    pistonsTween[i] += Time.deltaTime / movementTime;
                }
                else if (pistons[i].gameObject.activeSelf)
                {
                    pistons[i].gameObject.SetActive(false);
                }
                // This is the stagger for dropping. timeBetweenPistons is a fraction of progress,
                // not seconds: with 0.25 and movementTime 2, each piston starts 0.5 s after the
                // previous one.
                if (pistonsTween[i] < timeBetweenPistons)
                {       

                    break;
                }
            }
            
            for (int i = 0; i < pistons.Length; i++)
            {
                temp = pistonStartPos[i];
                temp.y = lowPoint.position.y;
                pistons[i].position = Vector3.Lerp(pistonStartPos[i], temp, tweenCurve.Evaluate(pistonsTween[i]));
            }
        }
    }
}
