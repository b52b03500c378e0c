using UnityEngine;

public class ScrollLight : MonoBehaviour
{
    public Vector3 velocity;
   

    // Update is called once per frame
    void Update()
    {
        transform.position += velocity * Time.deltaTime;
    }
}
