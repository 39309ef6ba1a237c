using UnityEngine;

public class CameraTransitionType : MonoBehaviour 
{
	public string TransitionType;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
