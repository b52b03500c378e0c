using UnityEngine;

public class AI_Bumper : AI_Brain
{
    // Update is called once per frame
    void FixedUpdate()
    {
        pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2f);
    }
}
