/*
 * Eject hides the soul and its light, then activates the absorber at the soul's position and
 * ejects it along the redeemer's forward direction.
 */
using UnityEngine;

public class RedeemerSoul : MonoBehaviour
{
	public Transform soulObject;
	public Light lightObject;
	public Transform redeemer;

	public AbsorbSoul absorber;

	public void Eject()
	{
		soulObject.gameObject.SetActive(false);
		lightObject.gameObject.SetActive(false);
		absorber.transform.position = soulObject.position;
		absorber.gameObject.SetActive(true);
		absorber.Eject(redeemer.forward);
	}
}
