/*
 * While enabled, the listed meshes cast shadows but are not drawn; when disabled, they are set to
 * defaultMode (two-sided by default) rather than to whatever mode they had before.
 */
using UnityEngine;

public class ShadowsOnlyRoomSwitch : MonoBehaviour
{
    public MeshRenderer[] meshes;
    public UnityEngine.Rendering.ShadowCastingMode defaultMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided;

    private void OnEnable()
    {
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].shadowCastingMode = defaultMode;
        }
    }
}
