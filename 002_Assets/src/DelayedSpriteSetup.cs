/*
 * On Awake, sets this tk2dSprite to SpriteName from the first DelayedAssetList collection whose
 * spriteCollectionName equals CollectionName; no match leaves it unchanged.
 */
using UnityEngine;

public class DelayedSpriteSetup : MonoBehaviour {

	public string CollectionName;
	public string SpriteName;

	// Use this for initialization
	void Awake () 
	{
		foreach (var curcollection in DelayedAssetList.Instance.Collections)
		{
			if (curcollection.spriteCollectionName == CollectionName)
			{
				GetComponent<tk2dSprite>().SetSprite(curcollection, SpriteName);
				break;
			}
		}
	}
}
