/*
 * Reloads its inherited key state through loadState on every physics step.
 */
using UnityEngine;

public class StringKey : BaseKey
{
	void FixedUpdate()
	{
		loadState();
	}
}
