/*
 * Declares Start, Update and ThrowChopsticks methods whose bodies are empty.
 */
using UnityEngine;

public class JeffersonCutscene : MonoBehaviour
{

	void Start()
    {
        
    }

    
    void Update()
    {
        
    }

	public void ThrowChopsticks()
	{
	}
}
