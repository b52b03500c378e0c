// Stand-in for particleAttractorLinear (asset-store particle attractor): a component that the game switches on and off; no particles exist.
using UnityEngine;

public class particleAttractorLinear : MonoBehaviour {
}
