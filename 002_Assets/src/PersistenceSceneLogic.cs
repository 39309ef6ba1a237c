/*
 * Bootstrap scene script that switches straight to the LobbyLoader scene on Start.
 */
using UnityEngine;
using Assets.SlotMachineLogic;
using Holoville.HOTween;

public class PersistenceSceneLogic: MonoBehaviour
{
	// Use this for initialization
	void Start () 
    {
        Application.LoadLevel("LobbyLoader");
    }
    

    
}
