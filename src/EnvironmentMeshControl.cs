/*
 * Holds scene-wide environment settings and merges the scene's static World-layer mesh colliders
 * into one collider per material. Awake registers the single static instance and pushes the fade
 * color to shaders. GenerateMeshColliders runs the merge once, destroying the source colliders and
 * building combined meshes as children of this object. GetSoundID and GetParticleID map a material
 * name to a sound or particle id through the materials table, falling back to fixed defaults.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentMeshControl : MonoBehaviour
{
    public static EnvironmentMeshControl instance;

    public MaterialDefinition[] materials;

    public Color defaultSceneAmbientLight;
    public Color defaultSceneFadeColor;

    public CollectableKey.KeyType sceneKeyType;

    public ShortcutDoor defaultSceneDoor;

    public Color rippleColor;

    [System.Serializable] 
    public struct MaterialDefinition
    {
        public Material material;
        public string soundId;
        public string particleId;
    }

    public string GetSoundID(string materialName)
    {
        int i; for(i=0;i<materials.Length;i++)
        {
            // Matches by substring, so a material name with an added suffix such as " (Instance)"
            // still finds its definition; the first matching entry wins, and no match gives
            // "Stone".
            if(materialName.Contains(materials[i].material.name))
            {
                return materials[i].soundId;
            }
        }

        return "Stone";
    }

    public string GetParticleID(string materialName)
    {
        int i; for(i=0;i<materials.Length;i++)
        {
            // Unlike GetSoundID, this needs an exact name match; no match gives "dust".
            if(materials[i].material.name == materialName)
            {
                return materials[i].particleId;
            }
        }
        return "dust";
    }
    bool generated;

    public void GenerateMeshColliders()
    {
        if(!generated)
        {
            Debug.Log("Generate Meshes");
            moveColliders();
            generated = true;
        }
    }

    void Awake()
    {
        instance = this;
        Shader.SetGlobalColor("_GlobalFadeColor", defaultSceneFadeColor);
    }

    void OnDestroy()
    {
        // Only clears the static instance if it still points here, so a newer instance registered
        // in Awake is kept.
        if(instance == this)
        {
            instance = null;
            Debug.Log("Destroy instance World Mesh Collider");
        }
    }

    void moveColliders()
    {
        MeshCollider[] meshes = FindObjectsOfType<MeshCollider>();
        
        if(meshes != null)
        {
            // Regular info
            MeshCollider col;
            MeshRenderer ren;

            // Formatting for combine
            Dictionary<string, List<CombineInstance>> listDictionary = new Dictionary<string, List<CombineInstance>>();

            int worldLayerNum = LayerMask.NameToLayer("World");

            int i; for(i=0;i<meshes.Length;i++)
            {
                // Only non-trigger colliders that have a mesh, no Rigidbody on the same object and
                // the World layer are merged; all others are left as they are.
                col = meshes[i];

                // Skip if rigidbody or trigger
                if(meshes[i].GetComponent<Rigidbody>() == null && meshes[i].isTrigger == false && col.sharedMesh != null && meshes[i].gameObject.layer == worldLayerNum)
                {
                    // loop all submeshes
                    int m; for(m=0;m<col.sharedMesh.subMeshCount;m++)
                    {
                        string matName = "none";

                        ren = col.GetComponent<MeshRenderer>();
                        if(ren && ren.sharedMaterials != null && ren.sharedMaterials.Length > m && ren.sharedMaterials[m] != null)
                        {
                            matName = ren.sharedMaterials[m].name;
                            // Renderers whose material is named Collider are hidden, while their
                            // geometry still joins the merge.
                            if(matName == "Collider")
                            {
                                ren.enabled = false;
                            }
                        }

                        // Add to existing list or new list
                        CombineInstance ci = new CombineInstance();
                        ci.mesh = col.sharedMesh;
                        ci.subMeshIndex = m;
                        // Vertices are baked into world space; the new objects stay at the world
                        // origin because SetParent keeps world position, so the merged geometry
                        // lines up.
                        ci.transform = col.transform.localToWorldMatrix;

                        if(!listDictionary.ContainsKey(matName))
                        {
                            listDictionary.Add(matName, new List<CombineInstance>());
                        }

                        listDictionary[matName].Add(ci);
                    }

                    // Each source collider is removed once all its submeshes are queued.
                    Destroy(col);
                }
            }

            foreach(KeyValuePair<string, List<CombineInstance>> entry in listDictionary)
            {
                // One collider object per material name, named without the " (Instance)" suffix.
                GameObject newObject = new GameObject(entry.Key.Replace(" (Instance)", ""));
                newObject.layer = LayerMask.NameToLayer("World");
                newObject.isStatic = true;
                newObject.transform.SetParent(transform);
                MeshCollider newCol = newObject.AddComponent<MeshCollider>();

                Mesh newMesh = new Mesh();
                newMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                CombineInstance[] combineInstances = listDictionary[entry.Key].ToArray();
                newMesh.CombineMeshes(combineInstances);

                newCol.sharedMesh = newMesh;
            }
        }
    }

    void FixedUpdate()
    {
        AI_Master.CheckAll();
    }
}
