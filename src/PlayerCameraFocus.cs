/*
 * Eases this focus point toward realFocus every frame at a rate of five times the frame time,
 * until MoveTo or MoveToPoint locks it in place; Reset releases the lock so the easing resumes.
 */
using UnityEngine;

public class PlayerCameraFocus : MonoBehaviour
{

    public static PlayerCameraFocus instance;

    public Transform realFocus;

    private bool locked;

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

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!locked)
        {
            transform.position = Vector3.Lerp(transform.position, realFocus.position, Time.deltaTime * 5);
        }
    }

    public void MoveTo(Vector3 dir, float tween, float distance)
    {
        locked = true;
        // Puts the focus tween of the way from realFocus toward realFocus plus dir times distance;
        // e.g. a tween of 0.5 and a distance of 4 put it 2 units along dir, where it stays until
        // Reset.
        transform.position = Vector3.Lerp(realFocus.position, realFocus.position + ((dir) * distance), tween);
    }

    public void MoveToPoint(Vector3 p, float tweenTime, float timeToStay)
    {
        locked = true;
    }

    public void Reset()
    {
        locked = false;
    }
}
