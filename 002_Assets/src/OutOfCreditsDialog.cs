using UnityEngine;
using System;

public class OutOfCreditsDialog : DialogView
{
	/// <summary>
	/// Triggered when the end user selects "buy more"
	/// </summary>
	public event Action OnBuy;

	/// <summary>
	/// Triggered when the end user selects "no thanks"
	/// </summary>
	public event Action OnClose;

	public tk2dUIItem BuyButton;
	public tk2dUIItem CloseButton;
	
	// Use this for initialization
	void Start ()
	{	
		BuyButton.OnClick += BuyButton_OnClick;
		CloseButton.OnClick += CloseButton_OnClick;
	}

	private void CloseButton_OnClick()
	{
		Close();
        AdManager.Instance.TriggerAdHook("close_out_of_credits");

		if(OnClose != null)
		{
			OnClose();
		}
	}

	private void BuyButton_OnClick()
	{
		Close();

		if(OnBuy != null)
		{
			OnBuy();
		}
	}
}
