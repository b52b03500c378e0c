/*
 * Every frame, publishes world positions to global shader properties for each tracked object, two
 * units above its pivot. Start replaces any inspector list with just the player.
 */
using UnityEngine;

public class InteractionHolder : MonoBehaviour
{
    [SerializeField]
    GameObject[] objects;
    /// <summary>
    /// Fixed 100-slot buffer sent to the shader whole. _PositionArray carries the valid count, and
    /// slots past that count are never written.
    /// </summary>
    Vector4[] positions = new Vector4[100];

    private void Start()
    {
        objects = new GameObject[] { PlayerGlobal.instance.gameObject };
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            positions[i] = objects[i].transform.position + Vector3.up * 2 ;
        }

        Shader.SetGlobalFloat("_PositionArray", objects.Length);
        Shader.SetGlobalVectorArray("_Positions", positions);
    }


}
