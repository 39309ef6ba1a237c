/*
 * Turns a clickable tile's tk2dUIItem click into a plain OnClick event that the promo dialog
 * subscribes to.
 */
using UnityEngine;
using System;

public class MultiPromoEntryElement : MonoBehaviour 
{
	public event Action OnClick;

	void Start()
	{
		GetComponent<tk2dUIItem>().OnClick += MultiPromoEntryElement_OnClick;
	}

	void MultiPromoEntryElement_OnClick ()
	{
		if(OnClick != null)
			OnClick();
	}

    void Update()
    {

    }
}
