/*
 * Adds no behaviour; DisallowMultipleComponent allows only one per GameObject.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class AkTerminator : MonoBehaviour
{

}
