/*
 * Shows the redeemed credit amount and logs a view event in Init; the close button closes the
 * dialog and then raises OnClose.
 */
using UnityEngine;
using System;

public class RedeemedCreditsDialog : DialogView {

	public tk2dUIItem CloseButton;
	public tk2dTextMesh CreditText;
	public event Action OnClose;

	// Use this for initialization
	void Start () {
		CloseButton.OnClick += CloseButton_OnClick;
	}


	void CloseButton_OnClick ()
	{
		Close();
		if (OnClose != null) {
			OnClose();
		}
	}

	public void Init(double amount) {
		// The amount is formatted with optional decimals inside a fixed sentence.
		CreditText.text = "You earned " + Util.CreditFormat(amount, decimals: Util.DecimalFormat.OptionalDecimals) + " Credits!";
		CreditText.Commit();
		StatsManager.Instance.QuickEvent ("redeemCreditRewardView");
	}
}
