/*
 * Plays its clip once through the shared audio manager when the object starts.
 */
using UnityEngine;

public class PlayAudioScript : MonoBehaviour {
	
	public AudioClip Audio;
	public float Volume = 1.0f;

	// Use this for initialization
	void Start () {
		if(Audio == null){ return; }
		SlotsAudioManager.Instance.Play(Audio, Volume, 0, -1);
	}
}
