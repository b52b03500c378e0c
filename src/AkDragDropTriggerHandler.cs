/*
 * Abstract handler exposing a Wwise type to subclasses; its lifecycle overrides only forward to
 * the base, in edit mode too.
 */
using AK;
using AK.Wwise;
using UnityEngine;

[ExecuteInEditMode]
public abstract class AkDragDropTriggerHandler : AkTriggerHandler
{
	protected abstract AK.Wwise.BaseType WwiseType { get; }
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

    protected override void OnDestroy()
    {
		base.OnDestroy();
    }
}
