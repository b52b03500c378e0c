using UnityEngine;

// This script must be attached on the same gameobject as terrain you want to force details distance into.
// You can use it to forcefully get the terrain details at greater distance than usual Terrain Layer would do.
[ExecuteInEditMode] // for seeing the distance effect in editor too
public class TerrainDistanceForcer : MonoBehaviour
{
    [Tooltip("Terrain Detail Distance at which detail & grass appears")]
    public float distance = 250;

    private Terrain terrain;

    void Start()
    {
        terrain = GetComponent<Terrain>();
        if (terrain == null)
        {
            Debug.LogError("This gameobject is not terrain, disabling forced details distance", gameObject);
            enabled = false;
            return;
        }
    }

    void Update()
    {
        terrain.detailObjectDistance = distance;
    }

}
