/*
 * Asks the user for a store review with two text lines from GameStrings: OK raises OnOKButton, the
 * close button logs a cancel event and raises OnClose, and either then closes the dialog.
 */
using UnityEngine;
using System;

public class RateAppRequest : DialogView {
	
	public tk2dUIItem CloseButton;
	public tk2dUIItem OKButton;
	public tk2dTextMesh TextContent1;
	public tk2dTextMesh TextContent2;
	
	public event Action OnClose;
	public event Action OnOKButton;
	
	// Use this for initialization
	void Start () {
		CloseButton.OnClick += CloseButton_OnClick;
		OKButton.OnClick += OKButton_OnClick;
		
		TextContent1.text = GameStrings.RateAppRequestText1;
		TextContent1.Commit();
		TextContent2.text = GameStrings.RateAppRequestText2;
		TextContent2.Commit();
	}
	
	void OKButton_OnClick ()
	{
		// Listener runs before Close; in RateAppFlow it records the rating date and opens the
		// store page.
		if (OnOKButton != null) {
			OnOKButton();
		} 
		Close();
	}
	
	void CloseButton_OnClick () {
		// stats
		StatsManager.Instance.LogEvent("reviewRequestDialogCancel", 
		                               StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);
		
		if (OnClose != null) {
			OnClose();
		} 
		Close ();
	}
}
