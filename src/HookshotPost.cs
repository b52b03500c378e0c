/*
 * Marks a hookshot target whose landing spot is moved: the hookshot pulls the player to the grab
 * point plus offset.
 */
using UnityEngine;

public class HookshotPost : MonoBehaviour
{
    public Vector3 offset;
}
