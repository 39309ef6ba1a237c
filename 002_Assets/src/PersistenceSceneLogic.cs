/*
 * Bootstrap scene script that switches straight to the LobbyLoader scene on Start.
 */
using UnityEngine;
using tk2dRuntime.TileMap;
using Assets.SlotMachineLogic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PersistenceSceneLogic: MonoBehaviour
{
	// Use this for initialization
	void Start () 
    {
        Application.LoadLevel("LobbyLoader");
    }
    

    
}
