/*
 * Holds a machine name, load type, high-roller flag and rarity on an object kept alive across
 * scene loads.
 */
using UnityEngine;

public class LoadTarget : MonoBehaviour {

    public string MachineName;
    public string LoadType;
    public bool IsHighRoller;
    public int Rarity;

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}


    void Start() {
        DontDestroyOnLoad(gameObject);
    }
}
