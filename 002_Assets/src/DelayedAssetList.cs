/*
 * Persistent singleton holding inspector lists of tk2d sprite collections, fonts and shaders that
 * other components look up by name in Awake. Instance finds an existing one in the scene or
 * creates a GameObject carrying one, and that object survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class DelayedAssetList : MonoBehaviour {

	public List<tk2dSpriteCollectionData> Collections;
	public List<tk2dFontData> Fonts;
	public List<Shader> Shaders;
	
	private static DelayedAssetList instance;
	
	public static DelayedAssetList Instance
	{
		get
		{
			if (instance == null)
			{
				
				instance = FindObjectOfType(typeof(DelayedAssetList)) as DelayedAssetList;
				if (instance == null)
				{
					instance = (new GameObject("DelayedAssetList")).AddComponent<DelayedAssetList>();
				}
			}
			return instance;
		}
	}
	
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}

	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad(this.gameObject);
	}
}
