/*
 * Hides its own GameObject when the optional close button is tapped.
 */
using UnityEngine;

public class PurchaseCelebrationDialog : MonoBehaviour
{
	public tk2dUIItem CloseButton;

	// Use this for initialization
	void Start ()
	{
		if(CloseButton != null)
		{
			CloseButton.OnClick += () => { gameObject.SetActive(false); };
		}
	}
}
