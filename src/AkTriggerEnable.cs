/*
 * Obsolete trigger type with no behaviour of its own.
 */
using UnityEngine;

[System.Obsolete("This functionality is deprecated as of Wwise v2019.2.2 and will be removed in a future release.")]
public class AkTriggerEnable : AkTriggerBase
{
}
