/*
 * On Awake, gives the tk2dTextMesh the first DelayedAssetList font named FontName plus "data",
 * then commits it.
 */
using UnityEngine;

public class DelayedFontSetup : MonoBehaviour {

	public string FontName;

	// Use this for initialization
	void Awake () 
	{
		foreach (var curfont in DelayedAssetList.Instance.Fonts)
		{
			if (curfont.name == FontName+"data")
			{
				GetComponent<tk2dTextMesh>().font = curfont;
				GetComponent<tk2dTextMesh>().Commit();
				break;
			}
		}
	}
}
