/*
 * Forwards an animation-finished call to the assigned chest's Eat method.
 */
using UnityEngine;

public class AvariceCam : MonoBehaviour
{
    public AvariceChest chest;

    public void FinishedAnim() {
        chest.Eat();
    }
}
