/*
 * Every timeBetweenPulses seconds the next line in the ring is restarted with a random direction
 * on a circle of maxRadius in the xy plane. Each live line then shrinks toward the origin over
 * maxTime, its tail half a tween behind its head, narrowing as it goes.
 */
using UnityEngine;

public class TruthParticleLines : MonoBehaviour {

	public LineRenderer[] lines;
	
	public float timeBetweenPulses = 0.25f;
	
	public float maxRadius;
	public float maxTime = 1;
	
	float timer;
	float[] lineTweens;
	Vector3[] startPos;
	int index;
	
	// Use this for initialization
	void Start () {
		lineTweens = new float[lines.Length];
		startPos = new Vector3[lines.Length];
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(transform.position, maxRadius);
	}
	
	// Update is called once per frame
	void Update () {
		updateTimer();
		updateLines();
	}
	
	void updateTimer()
	{
		if(timer < timeBetweenPulses)
		{
			timer += Time.deltaTime;
			if(timer >= timeBetweenPulses)
			{
				// Subtracting keeps leftover time, but at most one line starts per frame however
				// long the frame was.
				timer -= timeBetweenPulses;
				startLine();
			}
		}
	}
	void startLine()
	{
		lineTweens[index] = 1;
		startPos[index] = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
		startPos[index] = startPos[index].normalized * maxRadius;
		index ++;
		// Wraps round, reusing a line even if it has not finished shrinking.
		if(index >= lineTweens.Length)
		{
			index = 0;
		}
	}
	
	void updateLines()
	{
		for (int i = 0; i < lineTweens.Length; i ++) {
			//Wait until line tween very low, before moving to next line element
			if(lineTweens[i] > 0)
			{
				lineTweens[i] -= Time.deltaTime / maxTime;
				updateSingleLine(i, lineTweens[i]);
			}
		}
	}
	void updateSingleLine(int index, float t)
	{
		Vector3 p1 = Vector3.Lerp(Vector3.zero, startPos[index], t);
		// Example: at t 0.8 the head sits at 0.8 of the radius and the tail at 0.3; once t is 0.5
		// or less the tail stays at the origin.
		Vector3 p2 = Vector3.Lerp(Vector3.zero, startPos[index], Mathf.Clamp(t - 0.5f, 0, 1));
		lines[index].SetPosition(0, p1);
		lines[index].SetPosition(1, p2);
		// Width runs from 6 at t 1 down to 1.2 at t 0, with the end at 60 percent of the start.
		lines[index].startWidth = 6 * (t * 0.8f + 0.2f);
		lines[index].endWidth = lines[index].startWidth * 0.6f;
	}
}
