/*
 * Rating dialog whose star buttons report a rating from 1 up to the number of buttons through
 * OnStar; the close button logs a cancel event and raises OnClose.
 */
using UnityEngine;
using System;

public class RateAppDialog : DialogView {

	public tk2dUIItem[] StarButton;
	public tk2dUIItem CloseButton;
	public tk2dTextMesh TextContent;
	
	public event Action OnClose;
	public event Action<int> OnStar;
	
	// Use this for initialization
	void Start () {
		CloseButton.OnClick += CloseButton_OnClick;

		for (int i = 0; i < StarButton.Length; ++i) {
			var button = StarButton[i];
			// Copied per iteration so each closure reports its own button's rating, not the loop's
			// final value.
			int j = i + 1;
			button.OnClick += () => {
				// With no OnStar subscriber a star click does nothing, not even close.
				if( OnStar != null ) 
				{
					Close();
					OnStar(j);
				}
			};
		}
		
		TextContent.text = GameStrings.RateAppDialogText;
		TextContent.Commit();
	}

	void CloseButton_OnClick () {
		// stats
		StatsManager.Instance.LogEvent("rateDialogCancel", 
		                               StatsManager.Instance.BuildPlayerStateStats(),
		                               false, 0L, false);
		
		if (OnClose != null) {
			OnClose();
		} 
		Close ();
	}
}
