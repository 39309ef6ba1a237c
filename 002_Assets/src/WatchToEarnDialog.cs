/*
 * Dialog offering credits for watching an ad. Init must run first: it shows the gift amount from
 * the user's last bundle config, stores the source and logs the view. Both buttons close the
 * dialog and raise OnClose, and OK also starts the ad.
 */
using UnityEngine;
using System;

public class WatchToEarnDialog : DialogView
{
    public tk2dUIItem CloseButton;
    public tk2dUIItem OKButton;
    public tk2dTextMesh EarnAmount;

    public event Action OnClose;

    private string openSource;
	
	void Start () {
		OKButton.OnClick += OKButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;  
	}
	
    void CloseButton_OnClick()
    {
        Close();
        if (OnClose != null) OnClose();
    }

    void OKButton_OnClick()
    {
		
        Close();		
		// Uses the source stored by Init, so the ad is attributed to where the dialog was opened.
		AdManager.Instance.ShowWatchToEarn(openSource);
        if (OnClose != null) OnClose();
    }


    public void Init(string source, bool clicked)
    {
        EarnAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("WatchToEarn").Count, false, false, Util.DecimalFormat.NoDecimals) + " Credits!";
        EarnAmount.Commit();

        this.openSource = source;
        // A click event is logged only when the dialog was opened by a click; the view event is
        // always logged.
        if (clicked)
        {
            AdManager.Instance.LogEvent("watchToEarnButtonClick", source);
        }
        AdManager.Instance.LogEvent("watchToEarnDialogView", source);
    }
}
