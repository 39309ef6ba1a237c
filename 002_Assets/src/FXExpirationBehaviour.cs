/*
 * Destroys its GameObject on the first frame in which none of its child particle systems is alive,
 * unless deletion is switched off.
 */
using UnityEngine;

public class FXExpirationBehaviour : MonoBehaviour {

	public bool shouldDeleteOnFinish = true;
	
	protected ParticleSystem[] particleSystems;
	
	// Use this for initialization
	void Start () {
		// Collected once at start. An object with no particle systems is destroyed on its first
		// Update.
		particleSystems = GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
		if (shouldDeleteOnFinish) {
			bool isParticleSystemAlive = true;
			foreach (ParticleSystem particleSystem in particleSystems) {
				if (particleSystem.IsAlive()) {
					isParticleSystemAlive = false;
					break;
				}
			}
			if (isParticleSystemAlive) {
				Destroy(gameObject);
			}
		}
	}
}
