using UnityEngine;

public class LobbyVFXScript : MonoBehaviour {
	
	//Prefab of the actual flash effect
	public GameObject flashVFX;
	
	// Use this for initialization
	void Start () {		
		Vector3 newFlashPosition = new Vector3(61, 50, 586);
		if(flashVFX != null)
		{
			GameObject curFlash = (GameObject) Instantiate(flashVFX);
			curFlash.transform.position = newFlashPosition;
		}
	}
}
