/*
 * Gives every skinned mesh under this object a fixed cube of local bounds, maxSize on each side.
 * For example, 20 reaches 10 units out from the local origin, so culling stops depending on the
 * bounds the mesh had before.
 */
using UnityEngine;

public class SkinnedMeshFixer : MonoBehaviour
{
    public float maxSize = 20f;
    private void Start()
    {
        fixMeshesBounds();
    }

    /// <summary>
    /// Runs in both Awake and Start. Repeating it only writes the same bounds again.
    /// </summary>
    private void Awake()
    {
        fixMeshesBounds();
    }

    void fixMeshesBounds()
    {
        SkinnedMeshRenderer[] meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        Bounds b = new Bounds(Vector3.zero, Vector3.one * maxSize);
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].localBounds = b;
        }
    }
}
