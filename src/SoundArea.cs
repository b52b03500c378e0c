/*
 * Keeps a looping sound at the point of the area's child colliders nearest to the player, so the
 * sound seems to come from the edge of the zone or from within it. Start gathers the colliders and
 * makes a child target object; Update posts the event on that object once and then moves it to the
 * closest point each frame. The gizmo code draws the area in the editor using the supplied mesh.
 */
using UnityEngine;

public class SoundArea : MonoBehaviour {
    public Mesh mesh;
    public bool wireFrameMode;
    public Color color;
    public string id;
    bool startedPlaying;
    Collider[] boundsList;
    GameObject targetPos;
    Vector3 pos;

    // Start is called before the first frame update
    void Start() {
        boundsList = GetComponentsInChildren<Collider>();
        pos = transform.position;
        // The sound is posted on this child, not on the area itself, so it can move while the area
        // stays fixed.
        targetPos = new GameObject("_SoundTarget");
        targetPos.transform.SetParent(this.transform);
    }

    // Update is called once per frame
    void Update() {
        if(PlayerGlobal.instance != null) {
            // The event is posted only once, on the first frame a player exists, and is then left
            // playing.
            if(!startedPlaying) {
                SoundEngine.Event(id, targetPos);
                startedPlaying = true;
            }
            // Collider.ClosestPoint returns the player's own position when the player is inside a
            // collider, so the sound then sits on the player.
            targetPos.transform.position = getClosestPointToBounds(PlayerGlobal.instance.transform.position);
        }
    }

    float getDistanceToBounds(Vector3 p) {
        // 9999 is the "none found" result, returned as-is when there are no colliders.
        float d = 9999;
        float dd;
        for(int i=0; i<boundsList.Length; i++) {
            dd = Vector3.Distance(boundsList[i].ClosestPointOnBounds(p), p);
            if(dd < d) {
                d = dd;
            }
        }
        return d;
    }

    Vector3 getClosestPointToBounds(Vector3 p) {
        float d = 9999;
        Vector3 cp;
        float dd;
        // With no colliders this stays the zero vector, so the target would sit at the world
        // origin.
        Vector3 closest = Vector3.zero;

        for(int i=0; i<boundsList.Length; i++) {
            cp = boundsList[i].ClosestPoint(p);
            dd = Vector3.Distance(cp, p);
            if(dd < d) {
                d = dd;
                closest = cp;
            }
        }
        return closest;
    }

    void OnDrawGizmos() {
        if(PlayerGlobal.instance) {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(getClosestPointToBounds(PlayerGlobal.instance.transform.position), 0.5f);
        }

        // In edit mode Start has not run, so the colliders are gathered here on every gizmo draw.
        if(!Application.isPlaying) {
            boundsList = GetComponentsInChildren<Collider>();

            for(int i=0; i<boundsList.Length; i++) {
                drawGizmoCube(boundsList[i].transform.position, boundsList[i].transform.rotation, boundsList[i].transform.localScale);
            }
        }
    }

    void drawGizmoCube(Vector3 p, Quaternion r, Vector3 s) {
        Gizmos.color = color;

        if(wireFrameMode) {
            Gizmos.DrawWireMesh(mesh, p, r, s);
        }
        else {
            Gizmos.DrawMesh(mesh, p, r, s);
        }
    }

}
