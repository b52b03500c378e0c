/*
 * Adds visuals driven by the base elevator's tween. A wheel spins as the car travels, a
 * counterweight moves the other way along the same travel vector, and an optional rope mesh
 * stretches with it.
 */
using UnityEngine;

public class ElevatorDumbell : Elevator {
	
	public Transform wheel;
	public Transform dumbell;

	Vector3 wheelRopeScale = new Vector3(1,1,1);
	public float wheelMovementMultiplier = 3;
	float wheelAngle;
	Vector3 dumbellStartPos = new Vector3();
	public float dumbellModifier = 1;
	public float ropeLength;
	Vector3 diff;
	public Transform wheelRope;

	protected override void Start()
	{
		base.Start();
		// The car's full travel, reused as the counterweight's path.
		diff = endPos - startPos;

		dumbellStartPos = dumbell.position;
	}

	protected override void Update()
	{
		base.Update();
					
		// With a multiplier of 3, the wheel makes 1080 degrees (three turns) if the curve reaches
		// 1.
		float x = 360 * wheelMovementMultiplier * movementCurve.Evaluate(elevatorTween);
		wheel.localRotation = Quaternion.Euler(0,0,x);

		
		// Uses the reversed tween, so the counterweight sits at its full offset while the car is
		// at its start.
		dumbell.position = dumbellStartPos +  diff * movementCurve.Evaluate(1 - elevatorTween) * dumbellModifier;

		if (wheelRope)
		{
			wheelRopeScale.y = 1f + movementCurve.Evaluate(1 - elevatorTween) * ropeLength;
			wheelRope.localScale = wheelRopeScale;
		}
	}
}
