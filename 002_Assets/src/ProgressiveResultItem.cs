/*
 * Holds five animation objects that start hidden in Awake. PlayAnim turns one of them on when
 * given its exact field name, and ignores any other string. Nothing here turns them off again.
 */
using UnityEngine;

public class ProgressiveResultItem: MonoBehaviour {

	// Reference to the animation objects
	public GameObject CoinExplosionAnim;
	public GameObject ProgressTapAnim;
	public GameObject MiniJackpotAnim;
	public GameObject MajorJackpotAnim;
	public GameObject GrandJackpotAnim;

	private void Awake() {
		this.CoinExplosionAnim.SetActive(false);
		this.ProgressTapAnim.SetActive(false);
		this.MiniJackpotAnim.SetActive(false);
		this.MajorJackpotAnim.SetActive(false);
		this.GrandJackpotAnim.SetActive(false);
	}

	/// <summary>
	/// Only activates the object; a repeated call for an object that is already active does nothing
	/// more.
	/// </summary>
	public void PlayAnim(string animName) {
		switch(animName) {
			case "CoinExplosionAnim": 
				this.CoinExplosionAnim.SetActive(true);
				break;

			case "ProgressTapAnim": 
				this.ProgressTapAnim.SetActive(true);
				break;

			case "MiniJackpotAnim":
				this.MiniJackpotAnim.SetActive(true);
				break;

			case "MajorJackpotAnim":
				this.MajorJackpotAnim.SetActive(true);
				break;

			case "GrandJackpotAnim":
				this.GrandJackpotAnim.SetActive(true);
				break;
		}
	}

}
