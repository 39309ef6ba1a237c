/*
 * Dialog that asks the player to connect Facebook and shows the signup credit grant, 2500 when no
 * FacebookConfig exists. Start records the Facebook button's sorting order, Init raises it to 2
 * and fills in the text, and Close puts the recorded value back.
 */
using UnityEngine;
using System;

public class FBLoginPrompt : DialogView {

	public tk2dTextMesh DescriptionText;
	public tk2dUIItem OkButton;
	public tk2dUIItem CloseButton;
	public tk2dSprite FacebookButton;

	int SortingOrder;

	public Action OnLoginFacebook {get; set;}

	void Start() {
		if (OkButton != null) {
			OkButton.OnClick += OkButton_OnClick;
		}

		if (CloseButton != null) {
			CloseButton.OnClick += CloseButton_OnClick;
		}

		if (FacebookButton != null) {
			SortingOrder = FacebookButton.SortingOrder;
		}
	}

	public void Init() {
		if (FacebookButton != null) {
			FacebookButton.SortingOrder = 2;
		}

		if (DescriptionText != null) {
            double credits = 2500;
			FacebookConfig config = PlatformConstants.GetConfig<FacebookConfig>();
			if (config != null) {
                credits = config.CreditGrantOnSignup;
			}
            // N0 formats the number with group separators and no decimals, for example 2500 as
            // "2,500" in an English culture.
            DescriptionText.text = string.Format("Earn {0:N0} FREE Credits! Connect to Facebook and exchange gifts with friends. You'll also be able to save your progress and play on any device!", credits);
            }
	}

	void CloseButton_OnClick() {
		Close();
	}

	void OkButton_OnClick() {
		if (OnLoginFacebook != null) {
			// The login callback fires before Close, because Close clears it.
			OnLoginFacebook();
		}

		Close();
	}

	public override void Close() {
		if (FacebookButton != null) {
			FacebookButton.SortingOrder = SortingOrder;
		}

		// Clearing the callback keeps it from firing again if this dialog is closed or reused
		// later.
		OnLoginFacebook = null;
		base.Close();
	}
}
