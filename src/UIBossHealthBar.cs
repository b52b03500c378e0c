/*
 * Draws boss health as a main bar plus a trailing changeBar that shows recent damage. SetPercent
 * moves the main bar at once. After a hit the trail holds for hitPauseTime and then shrinks at
 * reductionSpeed per second until it meets the main bar. Update also scales the whole bar to the
 * screen size. Awake deactivates the object, so other code must show it.
 */
using UnityEngine;

public class UIBossHealthBar : MonoBehaviour
{
	public static UIBossHealthBar instance;

	public float widthScale;
	public float heightScale;
	public Vector2 margin;

	public Transform bar;
	public Transform changeBar;

	public float reductionSpeed;
	public float hitPauseTime = 0.5f;
	float waitTimer;

	float oldPercent = 1;
	float currentPercent = 1;

	bool active = true;

	Vector3 oldScale;
	Vector3 barScale;

	Vector3 mainScale;

	void Awake()
	{
		instance = this;
		oldScale = new Vector3(1, 1, 1);
		barScale = new Vector3(1, 1, 1);
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Start()
	{
		// mainScale starts at zero and Update writes only x and y, so z is set here.
		mainScale.z = 1;
	}

	void setActive(bool a)
	{
		active = a;
		bar.gameObject.SetActive(active);
		changeBar.gameObject.SetActive(active);
	}

    public void SetPercent(float percent)
    {
        if (percent < 0)
        {
            percent = 0;
        }
        //if we just got some damage
        if (oldPercent <= currentPercent + 0.001f)
        {
            oldPercent = currentPercent;
            waitTimer = hitPauseTime;
        }
        currentPercent = percent;
		// Healing snaps the trail up, so the trail is never shorter than the bar.
		if (currentPercent > oldPercent)
		{
			oldPercent = currentPercent;
		}
	}

    void Update()
    {
        if (active)
        {
            if (waitTimer > 0)
            {
                waitTimer -= Time.deltaTime;
            }
            else if (oldPercent > currentPercent)
            {
                oldPercent -= Time.deltaTime * reductionSpeed;
                if (oldPercent < currentPercent)
                {
                    oldPercent = currentPercent;
                }
            }

            // The margin is taken off both fractions, so full health draws at 1 - margin.x.
            oldScale.x = oldPercent - margin.x;
            barScale.x = currentPercent - margin.x;
            barScale.y = oldScale.y = 1 - margin.y;
            bar.localScale = barScale;
            changeBar.localScale = oldScale;

            // The overall scale grows with screen pixel size and shrinks with the bar's distance
            // in z.
            mainScale.x = Screen.width / transform.localPosition.z * widthScale;
            mainScale.y = Screen.height / transform.localPosition.z * heightScale;

            transform.localScale = mainScale;
        }
    }
}
