/*
 * Scene-wide store of shared materials, layer masks, flash colours and upgrade tuning values,
 * reached through the static instance set in Awake. Static helpers test layer membership and draw
 * a gizmo circle, and quitting the application saves GameConfig.
 */
using UnityEngine;




/// <summary>
/// The default null newCheckpoint lets handlers be invoked with only the old checkpoint.
/// </summary>
public delegate void OnCheckpointChanged(IDGameObject oldCheckpoint, IDGameObject newCheckpoint = null);


public class Globals : MonoBehaviour {
    public static Globals instance;

    public Material whiteFlashMaterial;
    public Material glowMaterial;
    public Material electrocuteMaterial;

    public LayerMask solidLayers;
    public LayerMask solidLayersIncHookshot;
    public LayerMask floorLayers;
    public LayerMask safeFloorLayers;
    public LayerMask waterLayers;
    public LayerMask enemyLayers;
    public LayerMask hittableLayers;

    public GameObject[] burnDebuff;

    //flashes  
    public Color flashColor0 = new Color(1, 1, 1, 1);
    public Color flashColor1 = new Color(1, 0, 0, 0.8f);
    public Color flashColor2 = new Color(0, 0, 0, 1);
    public Color glowColor = new Color(227f/255f, 101f/255f, 255f/255f, 255f/255f);
    public Color pink = new Color(227f/255f, 101f/255f, 255f/255f, 255f/255f);
    public Color flashLightningColor = new Color(0.1f, 0.1f, 0.1f, 1);
    public Color flashBurnColor0 = new Color(0.1f, 0.1f, 0.1f, 1);
    public Color flashBurnColor1 = new Color(0.1f, 0.1f, 0.1f, 1);

    public Color flashPoisonColor0 = new Color(0.1f, 0.1f, 0.1f, 1);
    public Color flashPoisonColor1 = new Color(0.1f, 0.1f, 0.1f, 1);

    internal static object collision;

    void Awake() {
        instance = this;
    }

    private void OnDestroy() {
        if (instance == this)
            instance = null;
    }


    //upgrades 
    public int[] upgradeCostPerLevel;
    public int baseUpgradeCost = 10;
    public int upgradeIncreasePerLevel = 50;

    public float meleeDamagePerUpgrade;
    public float meleeRangePerUpgrade;
    public float rangedDamagePerUpgrade;

    public float speedPerUpgrade;
    public float rollSpeedPerUpgrade;

    public float hastePerUpgrade;

    /// <summary>
    /// Facing scales; the left one is mirrored on X.
    /// </summary>
    public static Vector3 rightScale = new Vector3(1, 1, 1);
    public static Vector3 leftScale = new Vector3(-1, 1, 1);



    public GameObject GetBurnDebuffPrefab(int index) {
        // Indices from 1 up to Length-1 are returned as given. Zero, negative and out-of-range
        // values all fall back to element 0, so burnDebuff must hold at least one prefab.
        if (index < burnDebuff.Length && index > 0) {
            return burnDebuff[index];
        }

        return burnDebuff[0];
    }

    public static bool IsInLayerMask(int layer, LayerMask layermask) {
        // OR-ing the layer's bit leaves the mask unchanged only if that bit is already set. For
        // example, layer 8 against a mask containing bit 8 returns true.
        return layermask == (layermask | (1 << layer));
    }

    public static bool IsLayerSolid(int layer) {
        // Same test against solidLayers; it needs a Globals instance in the scene.
        return instance.solidLayers == (instance.solidLayers | (1 << layer));
    }

    public static void DrawGizmoCircle(Vector3 pos, float radius, Vector3 scale) {
        const int segments = 32;
        float ang = 0;
        float rot = 360;

        // 32 segments of 11.25 degrees each, starting at -180, are drawn as chords in the XZ
        // plane. Each end point is scaled per axis, so a negative scale.x mirrors the circle.
        float increase = rot / segments;

        for (int i = 0; i < segments; ++i) {

            Vector3 d = Quaternion.Euler(0, -rot * 0.5f + (i * increase), 0) * Vector3.forward * radius;
            d.x *= scale.x;
            d.y *= scale.y;
            d.z *= scale.z;

            Vector3 e = Quaternion.Euler(0, -rot * 0.5f + ((i + 1) * increase), 0) * Vector3.forward * radius;
            e.x *= scale.x;
            e.y *= scale.y;
            e.z *= scale.z;
            Gizmos.DrawLine(pos + d, pos + e);

            ang += increase;
        }
    }

    void OnApplicationQuit() {
        Debug.Log("Quit game...");
        GameConfig.Save();
        Debug.Log("Save config and quit");
    }
}
