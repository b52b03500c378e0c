/*
 * Moves a character by root animation, so input only changes speed and facing. With input, speed
 * rises by acceleration per second up to maxSpeed; without input it falls by 2 per second to 0.
 * Speed does not depend on the input length.
 */
using UnityEngine;

public class SpiderMovementControl : CharacterMoveRootAnim
{
    protected override void Start()
    {
        // Animator is fetched before base.Start runs.
        anim = GetComponent<Animator>();
        base.Start();
    }

    public override void TakeMovementInput(Vector3 inputVector, float accelMulti = 1f)
    {
        if (inputVector.magnitude > 0f)
        {
            speed += acceleration * Time.fixedDeltaTime;
            if (speed > maxSpeed)
            {
                speed = maxSpeed;
            }
            lookDirection(inputVector.normalized);
        }
        else
        {
            speed -= Time.fixedDeltaTime * 2f;
            if (speed <= 0f)
            {
                speed = 0f;
            }
        }
    }
}
