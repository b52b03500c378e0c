using UnityEngine;

public class LadderTop : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        LadderClimber comp = other.gameObject.GetComponent<LadderClimber>();
        if (comp && comp.IsClimbing())
        {
            comp.StartClimbOffTop();
        }
    }
}
