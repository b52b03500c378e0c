/*
 * A lock piece that breaks off when popped. PopLock plays a sound, frees the rigidbody with a
 * forward push and a spin, spawns an explosion and remembers the current room. Two seconds later
 * its children are destroyed and the mesh dissolves over one second before the object destroys
 * itself. If the player leaves that room first, the object is destroyed early.
 */
using UnityEngine;

public class IronLock : MonoBehaviour
{
    public GameObject explosionPrefab;

    Rigidbody body;
    float delayTimer;
    float killTimer;

    MaterialPropertyBlock _propBlock;
    MeshRenderer mesh;

    GameRoom currentRoom;

    public SoundEventTrigger soundTrigger;

    void Start()
    {
        body = GetComponent<Rigidbody>();
        _propBlock = new MaterialPropertyBlock();
        mesh = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (delayTimer > 0)
        {
            delayTimer -= Time.deltaTime;
            if (delayTimer <= 0)
            {
                destroyChildren();
                // The fade phase starts only after the two-second delay has run out.
                killTimer = 1;
            }
        }

        if (killTimer > 0)
        {
            killTimer -= Time.deltaTime;
            // As killTimer counts from 1 to 0, the fade amount rises from 0 to 1, and visualFade
            // destroys the object once it reaches 1.
            visualFade(1 - killTimer);
        }

        // currentRoom stays null until PopLock, so a lock that has not been popped is never
        // removed here.
        if (currentRoom != null && currentRoom != GameRoom.currentRoom)
        {
            Destroy(gameObject);
        }
    }

    public void PopLock()
    {
        SoundEngine.Event("IronGateLockBreak", gameObject);
        delayTimer = 2;
        body.isKinematic = false;
        body.velocity = transform.forward * 5;
        body.angularVelocity = transform.right;
        Instantiate(explosionPrefab, transform.position, transform.rotation);
        currentRoom = GameRoom.currentRoom;

        if (soundTrigger)
        {
            soundTrigger.Trigger();
        }
    }

    void destroyChildren()
    {
        for (int i = transform.childCount-1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    void visualFade(float t)
    {
        mesh.GetPropertyBlock(_propBlock);
        _propBlock.SetFloat("_DissolveAmount", t);
        mesh.SetPropertyBlock(_propBlock);

        if (t >= 1)
        {
            Destroy(gameObject);
        }
    }
}
