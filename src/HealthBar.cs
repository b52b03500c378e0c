/*
 * Holds an editor-assigned reference to a damageable character for a health bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public DamageableCharacter character;
	
	void Start ()
    {
		
	}
	
	void Update ()
    {
	}
}
