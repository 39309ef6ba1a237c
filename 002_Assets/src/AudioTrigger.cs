/*
 * Plays the attached audio source on Start with chance Probability, optionally only once per
 * session per Key.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioTrigger : MonoBehaviour {
    public string Key;
    public bool OncePerSession;
    public float Probability;

    /// <summary>
    /// Shared by all triggers; a key is added on every play, duplicates included.
    /// </summary>
    static public List<string> PlayedKeys = new List<string>();
    

    // Use this for initialization
    void Start () {
        if (Random.Range(0f, 1f) < Probability)
        {
            bool keyPlayed = PlayedKeys.Contains(Key);
            if (!OncePerSession || !keyPlayed)
            {
                GetComponent<AudioSource>().Play();
                PlayedKeys.Add(Key);
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
