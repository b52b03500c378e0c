/*
 * A platform that follows two splines. The game's code only names it, in SplineMoveLock's
 * `using static`; none of its members is used there or anywhere else.
 */
using UnityEngine;

public class PlatformDualSplineFollow : MonoBehaviour {
}
