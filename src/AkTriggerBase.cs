/*
 * Abstract base for components that fire a sound callback, plus a lookup table of every trigger
 * type keyed by an ID computed from its name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Base script for Wwise GameObjects that can trigger events
public abstract class AkTriggerBase : MonoBehaviour
{
    public delegate void Trigger(GameObject in_gameObject);
    /// <summary>
    /// Set by the listening component; every subclass calls it only when non-null, passing the
    /// other object or null.
    /// </summary>
    public Trigger triggerDelegate;

    static public Dictionary<uint, string> GetAllDerivedTypes()
    {
        Dictionary<uint, string> result = new Dictionary<uint, string>();
        var ass = typeof(AkTriggerBase);
        System.Type[] types = ass.Assembly.GetTypes();

        for (int i = 0; i < types.Length; i++)
        {
            if (types[i].IsClass)
            {

                // Keeps classes derived from AkTriggerBase in its own assembly, never the base
                // itself.
                if (types[i].IsSubclassOf(ass) ||
                    (ass.IsAssignableFrom(types[i]) && ass != types[i]))
                {
                    string name = types[i].Name;
                    // Dictionary.Add throws if two names give the same ID, including a class named
                    // Awake, Start or Destroy.
                    result.Add(AkUtilities.ShortIDGenerator.Compute(name), name);
                }
            }
        }

        //Add all possible trigger of a sound when an object can not be attached to a game object
        result.Add(AkUtilities.ShortIDGenerator.Compute("Awake"), "Awake");
        result.Add(AkUtilities.ShortIDGenerator.Compute("Start"), "Start");
        result.Add(AkUtilities.ShortIDGenerator.Compute("Destroy"), "Destroy");
        return result;
    }
}
