/*
 * Shows one of several objects, chosen by index. At start it applies InitialState, unless State
 * was already set.
 */
using UnityEngine;

public class VisibilityToggle : MonoBehaviour {
	public GameObject[] Toggles;
	public int InitialState;
	private bool StateChanged = false;
	
	private int CurrentState = 0;
	
	public int State{
		set {
			CurrentState = value;
			StateChanged = true;
			// An index that is too high only logs a warning and leaves the objects as they are. A
			// negative index hides all of them.
			if (CurrentState < Toggles.Length) {
				for (int i = 0; i < Toggles.Length; i++){ 
					Toggles[i].SetActive(i == CurrentState);
				}
			} else {
				Debug.LogWarning("Visibility Toggle on "+ this.name + " exceeded definitions");
			}
		}
	}
	
	void Start()
	{
		if(!StateChanged)
		{
			State = InitialState;
		}
	}
}
