/*
 * Animates electric arcs and a hit flash on a character. Start creates a pool of lightning bolts;
 * each LateUpdate pins every bolt's start to a bone and, on a random timer, moves it to a new bone
 * and drops its end onto the ground nearby. Flash swaps the listed renderers to a white flash
 * material, then updateFlash alternates them through an electrocute material a set number of times
 * before restoring the materials captured at start.
 */
using UnityEngine;
using DigitalRuby.LightningBolt;

public class CharacterLightning : MonoBehaviour
{
    public Transform[] boneList;
    public int maxLightningBolts; 
    public GameObject lightningBoltPrefab;
    LightningBoltScript[] boltList;
    Transform[] attachedBones;

    public float frequency;
    float[] timers;
    private void Start() {
        Initialise();
    }
    private void Initialise() {
        boltList = new LightningBoltScript[maxLightningBolts];
        for(int i = 0; i < maxLightningBolts; i++) {
            GameObject g = Instantiate(lightningBoltPrefab, transform);
            boltList[i] = g.GetComponent<LightningBoltScript>();
            boltList[i].StartObject = null;
            // The end object is unparented so the ground point stays put in world space while the
            // character moves.
            boltList[i].EndObject.transform.SetParent(null);
        }
        attachedBones = new Transform[maxLightningBolts];
        timers = new float[maxLightningBolts];
        setupFlash();
    }

    Vector3 offset;
    private void FixedUpdate() {
        
    }

    private void LateUpdate() {
        updateFlash();
        for(int i = 0; i < maxLightningBolts; i++) {
            if(attachedBones[i]) {
                boltList[i].StartPosition = attachedBones[i].position;
            }
            if(timers[i] > 0f) {
                timers[i] -= Time.deltaTime;
            }
            // Timers start at zero, so every bolt is placed on the first LateUpdate and then
            // re-placed after frequency to twice frequency seconds.
            if(timers[i] <= 0) {
                timers[i] = Random.Range(frequency, frequency * 2f);
                attachedBones[i] = getRandomBone();
                boltList[i].EndObject.transform.position = getTargetPosition(boltList[i].StartPosition);
            }
        }
    }

    RaycastHit[] hits = new RaycastHit[5];
    /// <summary>
    /// Pushes the point 1 to 5 units further out from the character's origin, then casts 30 units
    /// down against solidLayers and keeps the highest hit's height, since non-alloc hits come in no
    /// set order. With no hit the pushed point is returned unchanged.
    /// </summary>
    Vector3 getTargetPosition(Vector3 source) {
        var v3 = source - this.transform.position;
        
        source += v3.normalized * Random.Range(1f, 5f);
        int count = Physics.RaycastNonAlloc(source, Vector3.down, hits,30f, Globals.instance.solidLayers);
        float highest = -9999f;
        for(int i = 0; i < count; i++) {
            if(hits[i].point.y > highest) {
                highest = hits[i].point.y;
                source.y = hits[i].point.y;
            }
            
        }
        return source;
    }

    /// <summary>
    /// An empty bone list falls back to the character's own transform.
    /// </summary>
    Transform getRandomBone() {
        int index = Random.Range(0, boneList.Length);
        if(boneList.Length == 0) {
            return transform;
        }
        return boneList[index];
    }



    bool doneOneFlash;

    bool flashState;

    //flash
    Material[] baseMaterial;
    Material flashInstance;
    Material electrocuteInstance;
    public Renderer[] flashMesh;
    float flashTimer;
    int flashCount;
    private float maxFlashTime;
    public void Flash() {
        flash(0.05f, 5);
    }
    /// <summary>
    /// Setting material on a renderer gives it its own copy, so the emission colour change stays on
    /// that renderer.
    /// </summary>
    private void flash(float time, int flashes) {
        if(flashes <= 0) {
            return;
        }
        doneOneFlash = false;
        flashState = false;
        if(flashMesh != null) {
            for(int i = 0; i < flashMesh.Length; i++) {
                if(flashMesh[i]) {
                    flashMesh[i].material = flashInstance;
                    flashMesh[i].material.SetColor("_EmissionColor", 2f * Globals.instance.flashColor0);
                }
            }
        }
        flashTimer = maxFlashTime = time;
        flashCount = flashes;
    }


    void setupFlash() {
        baseMaterial = new Material[flashMesh.Length];
        for(int i = 0; i < flashMesh.Length; i++) {
            if(flashMesh[i] != null) {
                baseMaterial[i] = flashMesh[i].sharedMaterial;
            }
        }
        flashInstance = Globals.instance.whiteFlashMaterial;
        // The electrocute material is a copy owned by this component and destroyed in OnDestroy;
        // the white flash material stays shared.
        electrocuteInstance = new Material(Globals.instance.electrocuteMaterial);
    }
    private void OnDestroy() {
        if(electrocuteInstance) {
            Destroy(electrocuteInstance);
        }
    }
    /// <summary>
    /// The first frame after flash() skips the countdown so the white flash shows at least once.
    /// Each time the timer runs out, the colours swap between _Color and _Color2, and maxFlashTime
    /// is added back so leftover time carries over. Flash() gives five 0.05 s phases, about 0.25 s.
    /// </summary>
    void updateFlash() {
        if(flashTimer > 0f && flashCount > 0 || flashCount > 0) {
            if(doneOneFlash) {
                flashTimer -= Time.deltaTime;
            }
            doneOneFlash = true;
            if(flashTimer <= 0f) {
                for(int i = 0; i < flashMesh.Length; i++) {
                    if(flashMesh[i]) {
                        flashMesh[i].sharedMaterial = electrocuteInstance;
                        electrocuteInstance.SetColor("_Color", 4f * (flashState ? Globals.instance.flashLightningColor : Globals.instance.flashColor2));
                        electrocuteInstance.SetColor("_Color2", 4f * (flashState ? Globals.instance.flashColor2 : Globals.instance.flashLightningColor));
                    }
                }
                flashTimer += maxFlashTime;
                flashState = !flashState;
                flashCount--;
                if(flashCount <= 0) {
                    if(flashMesh != null) {
                        for(int i = 0; i < flashMesh.Length; i++) {

                            if(flashMesh[i]) {
                                flashMesh[i].material = baseMaterial[i];
                            }
                        }
                    }
                }
            }
        }
    }
}
