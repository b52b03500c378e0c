/*
 * AI_Brain subclass whose Start and Update methods are empty.
 */
using UnityEngine;

public class AI_Hooker : AI_Brain
{
    void Start()
    {
        
    }

    void Update()
    {

    }
}
