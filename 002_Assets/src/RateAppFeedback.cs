/*
 * Asks the user for feedback by email with text from GameStrings: OK raises OnOKButton, the close
 * button logs a cancel event and raises OnClose, and both then close the dialog. RateAppFlow
 * answers OK with a support email.
 */
using UnityEngine;
using System;

public class RateAppFeedback : DialogView {

	public tk2dUIItem CloseButton;
	public tk2dUIItem OKButton;
	public tk2dTextMesh TextContent;

	public event Action OnClose;
	public event Action OnOKButton;

	// Use this for initialization
	void Start () {
		CloseButton.OnClick += CloseButton_OnClick;
		OKButton.OnClick += OKButton_OnClick;

		TextContent.text = GameStrings.RateAppFeedbackText;
		TextContent.Commit();
	}

	void OKButton_OnClick ()
	{
		if (OnOKButton != null) {
			OnOKButton();
		} 
		Close();
	}
	
	void CloseButton_OnClick () {
		// stats
		StatsManager.Instance.LogEvent("emailFeedbackRequestDialogCancel", 
		                               StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);
		
		if (OnClose != null) {
			OnClose();
		} 
		Close ();
	}
}
