// Stand-in for particleAttractorLinear (asset-store particle attractor): a component with its target and speed; no particles exist.
using UnityEngine;

public class particleAttractorLinear : MonoBehaviour {
	public Transform target;
	public float speed = 5f;
}
