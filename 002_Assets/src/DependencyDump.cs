/*
 * Keeps an inspector-editable list of Unity objects; Start and Update do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class DependencyDump : MonoBehaviour {

	public List<Object> Items;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
