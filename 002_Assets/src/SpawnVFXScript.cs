using UnityEngine;

public class SpawnVFXScript : MonoBehaviour {
	
	//Prefab of the actual effect
	public GameObject VFX;
	
	// Use this for initialization
	void Start () {		
		if(VFX != null)
		{
			Vector3 newLocalPosition = VFX.transform.position;
			GameObject curVFX = (GameObject) Instantiate(VFX);
			curVFX.transform.parent = transform;
			curVFX.transform.localPosition = newLocalPosition;
		}
	}
}
