/*
 * Slides and turns this object to whichever of two marker positions is farther from a given point,
 * then respawns the linked KnightBoss. A move records the start pose and resets the timer. Update
 * eases along movementTween for half a second and calls knight.Respawn once when it ends, so
 * SetKnight must be called before a move finishes.
 */
using UnityEngine;

public class CrossTeleporter : MonoBehaviour
{
    /// <summary>
    /// Starts at 1, so nothing moves until a move is requested.
    /// </summary>
    float timer = 1.0f;
    public Transform northPosition;
    public Transform southPosition;
    public AnimationCurve movementTween;

    KnightBoss knight;
    Vector3 startPos;
    Vector3 targetPos;
    Quaternion startRotation;
    Quaternion targetRotation;

    public void SetKnight(KnightBoss k)
    {
        knight = k;
    }

    public void TeleportAway(Vector3 fromPoint)
    {
        float northDist = Vector3.Distance(fromPoint, northPosition.position);
        float southDist = Vector3.Distance(fromPoint, southPosition.position);

        // Picks the farther marker; on a tie it goes south.
        if (northDist > southDist)
        {
            MoveNorth();
        }
        else
        {
            MoveSouth();
        }
    }

    public void MoveNorth()
    {
        // Facing is yaw 0 at north and 180 at south, keeping the current x and z tilt.
        targetRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, 0, transform.rotation.eulerAngles.z);
        moveTo(northPosition);
    }

    public void MoveSouth()
    {
        targetRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, 180, transform.rotation.eulerAngles.z);
        moveTo(southPosition);
    }

    void moveTo(Transform t)
    {
        startRotation = transform.rotation;
        startPos = transform.position;
        timer = 0;
        targetPos = t.position;
        // Only x and z come from the marker; the height stays as it was.
        targetPos.y = startPos.y;
    }

    void Update()
    {
        if (timer < 1)
        {
            // Rate 2 means a move takes 0.5 seconds.
            timer += Time.deltaTime * 2;
            var tweenValue = movementTween.Evaluate(Mathf.Min(timer, 1));
            transform.position = Vector3.Lerp(startPos, targetPos, tweenValue);
            transform.rotation = Quaternion.Lerp(startRotation, targetRotation, tweenValue);

            if (timer >= 1)
            {
                knight.Respawn();
            }
        }
    }
}
