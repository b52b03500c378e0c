/*
 * Once the lock opens, fills wire meshes by raising a _Percent shader value along wireTween over
 * unlockTime seconds, then unlocks a BaseKey on the same object. All renderers share
 * materialInstance, with the value set per renderer through a property block.
 */
using UnityEngine;

public class DoorWire : BaseLock
{
	public Material materialInstance;
	public AnimationCurve wireTween;
	public MeshRenderer[] renderList;
	public float unlockTime = 1.0f;
	float timer = 0.0f;

	BaseKey keyObject;

	private MaterialPropertyBlock _propBlock;
	protected override void Start()
	{
		base.Start();
		keyObject = GetComponent<BaseKey>();
		_propBlock = new MaterialPropertyBlock();
		materialInstance.SetFloat("_Percent", 0.0f);

		for (int i = 0; i < renderList.Length; i++)
		{
			renderList[i].sharedMaterial = materialInstance;
		}

		for (int i = 0; i < renderList.Length; i++)
		{
			renderList[i].GetPropertyBlock(_propBlock);
			_propBlock.SetFloat("_Percent", 0.0f);
			renderList[i].SetPropertyBlock(_propBlock);
		}

		
	}
    protected override void Update()
    {
		base.Update();
		// timer clamps at 1, so the fill stops updating and the key unlocks once; locking again
		// does not reset it.
		if (IsUnlocked() && timer < 1.0f)
		{
			timer += Time.deltaTime / unlockTime;
			if (timer >= 1.0f)
			{
				if(keyObject)
				{
					keyObject.Unlock();
				}
				timer = 1.0f;
			}
			for (int i = 0; i < renderList.Length; i++)
			{
				renderList[i].GetPropertyBlock(_propBlock);
				_propBlock.SetFloat("_Percent", wireTween.Evaluate(timer));
				renderList[i].SetPropertyBlock(_propBlock);
			}
		}
			
	}
    
}
