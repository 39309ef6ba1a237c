/*
 * Runs the credit store and the purchase flow. Open builds the package rows once, resets the
 * overlay and logs a page view. In sale mode it hides the list, title and buttons so only the
 * purchase overlay is used. Purchase starts a coroutine that asks PurchaseManager to buy, then
 * polls the attempt every frame and swaps the waiting overlay for an error or success message.
 * Closing the overlay after a success plays sounds, raises OnPurchaseComplete and closes the
 * dialog. Close always hides Content and raises OnClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class PurchaseDialog : DialogView
{
	/// <summary>
	/// Id of the highlighted package. It defaults to the third package, and it is what the Buy
	/// button and support emails use.
	/// </summary>
	private string selectedPackage;

	public event System.EventHandler OnPurchaseComplete;
	public event System.EventHandler OnClose;

	public PurchaseButton[] Buttons;
	public tk2dUIItem CloseButton;
	public tk2dUIItem BuyButton;

	public GameObject WaitingDialog;
	public tk2dUIItem CloseWaitingDialogButton;
	public tk2dUIItem CustomerSupportButton;
	public tk2dTextMesh WaitingDialogText;

    public tk2dTextMesh TitleText;
    public tk2dTextMesh SubtitleText;

    public GameObject Content;

    /// <summary>
    /// Cleared on Open and on Purchase. When it is true at Close outside sale mode, Close fires an
    /// ad hook.
    /// </summary>
    private bool LastPurchaseCanceled = false;

	/// <summary>
	/// Setup sets this, and it is passed to PurchaseManager and to the page-view event, so Setup
	/// should come before Purchase and Open.
	/// </summary>
	private string Source;
    private bool SaleMode = false;

	/// <summary>
	/// The success and error messages set this flag, and it decides what closing the overlay does.
	/// </summary>
	private bool successfulPurchase = false;

    private bool initialized = false;

    private bool isOpen;
    
    // 20 seconds timeout
    private static readonly TimeSpan PurchaseTimeout = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Loaded once in Init; row i of Buttons shows Packages[i].
    /// </summary>
    List<LegacyPurchasePackage> Packages;

	// Use this for initialization
	void Start ()
	{
		CloseButton.OnClick += CloseButton_OnClick;
		BuyButton.OnClick += BuyButton_OnClick;
		CloseWaitingDialogButton.OnClick += WaitingDialogClose;
		CustomerSupportButton.OnClick += CustomerSupportButton_OnClick;
	}

	public void Init()
	{
	    // The guard stops a reopen from re-adding OnSelected handlers. It throws unless the
	    // package count matches the button count. There must also be at least three packages,
	    // because index 2 is the default selection.
	    if (!initialized)
	    {
            Packages = PlatformConstants.PurchaseManager.GetLegacyPackages();

            if (Packages.Count != Buttons.Length)
            {
                throw new InvalidOperationException(String.Format("Found {0} packages but has {1} buttons to display", Packages.Count, Buttons.Length));
            }
            selectedPackage = Packages[2].Id;

            for (int i = 0; i < Buttons.Length; i++)
            {
                Buttons[i].Setup(Packages[i].Id, Packages[i].BaseAmount, Packages[i].Percentage, Packages[i].Amount, Packages[i].Price, Packages[i].Id == selectedPackage);
                Buttons[i].OnSelected += PurchaseDialog_OnSelected;
            }
            initialized = true;
	    }
    }
    
	void CustomerSupportButton_OnClick()
	{
        // If reading the standard time zone name throws, the email is sent again with an empty
        // time zone.
        try
        {
            UserManager.Instance.InvokeSupportEmail("PaymentFailure", new PurchaseFailedPayload
            {
                PackageName = selectedPackage,
                PurchaseTime = DateTime.UtcNow,
                TimeZone = System.TimeZone.CurrentTimeZone.StandardName,
            });
        }
        catch (Exception)
        {
            UserManager.Instance.InvokeSupportEmail("PaymentFailure", new PurchaseFailedPayload
            {
                PackageName = selectedPackage,
                PurchaseTime = DateTime.UtcNow,
                TimeZone = ""
            });
        }
	}

	void BuyButton_OnClick()
	{
		Purchase(selectedPackage);
	}

	void PurchaseDialog_OnSelected(string packageName)
	{
		// Exactly one row ends up selected when an ID matches. If none matches, every row is
		// cleared, but selectedPackage still takes the value.
		for(int i = 0; i < Buttons.Length; i++)
		{
			if(Buttons[i].ID == packageName)
			{
				Buttons[i].Selected = true;
			}
			else
			{
				Buttons[i].Selected = false;
			}
		}

		selectedPackage = packageName;
	}

	void CloseButton_OnClick()
	{
		Close();
	}

	public void Purchase(string id)
	{
		LastPurchaseCanceled = false;
		StartCoroutine(TryPurchase(id));
	}
	
	private IEnumerator TryPurchase(string packageId)
	{
		// The attempt is created before the overlay shows, and the loop yields once per frame
		// while the attempt is Processing.
		PurchaseAttempt attempt = PlatformConstants.PurchaseManager.Purchase(packageId, Source);
		ShowWaitingDialog();
        DateTime timeout = DateTime.UtcNow + PurchaseTimeout;
        bool triggeredTimeout = false;
        while (attempt.State == PurchaseAttempt.PurchaseState.Processing)
		{
            // After 20 seconds the first error message appears once, but polling goes on. If the
            // attempt later completes or fails, the success message or the support-enabled error
            // replaces it.
            if (DateTime.UtcNow >= timeout && !triggeredTimeout)
            {
                ShowErrorDialog();
                triggeredTimeout = true;
            }
            yield return null;
		}

        if (attempt.State == PurchaseAttempt.PurchaseState.Complete)
        {
            ShowSuccessDialog();
        }
        else
        {
            // Any end state other than Complete takes this path.
            ShowErrorDialog2();
        }
	}

	public void HideDialog()
	{
		WaitingDialog.SetActive(false);
	}
	
	public void ShowWaitingDialog()
	{
		WaitingDialog.SetActive(true);
		WaitingDialogText.text = "Waiting for purchase data...";
		WaitingDialogText.Commit();
		CloseWaitingDialogButton.gameObject.SetActive(false);

		Vector3 current = CloseWaitingDialogButton.transform.localPosition;
		current.x = 3.5f;
		CloseWaitingDialogButton.transform.localPosition = current;

		CustomerSupportButton.gameObject.SetActive(false);
	}

	public void ShowErrorDialog()
	{
		WaitingDialog.SetActive(true);
		WaitingDialogText.text = "We were unable to process your order at this time. Please select a different payment method or try again in 30 minutes.";
		WaitingDialogText.Commit();
		successfulPurchase = false;
		CloseWaitingDialogButton.gameObject.SetActive(true);

		Vector3 current = CloseWaitingDialogButton.transform.localPosition;
		current.x = 3.5f;
		CloseWaitingDialogButton.transform.localPosition = current;

		CustomerSupportButton.gameObject.SetActive(false);
	}

    public void ShowErrorDialog2()
    {
        WaitingDialog.SetActive(true);
        WaitingDialogText.text = "We were unable to process your order at this time. Please select a different payment method or try again in 30 minutes. For additional support, please contact customer service.";
        WaitingDialogText.Commit();
        successfulPurchase = false;
        CloseWaitingDialogButton.gameObject.SetActive(true);

        Vector3 current = CloseWaitingDialogButton.transform.localPosition;
        // This message also shows the support button, so the close button moves from x 3.5 to 0.75
        // to sit beside it.
        current.x = 0.75f;
        CloseWaitingDialogButton.transform.localPosition = current;

        CustomerSupportButton.gameObject.SetActive(true);
    }

	public void ShowSuccessDialog()
	{
        Content.SetActive(true);
		WaitingDialog.SetActive(true);
		WaitingDialogText.text = "Purchase Successful! Press OK to continue.";
		WaitingDialogText.Commit();
		successfulPurchase = true;
		CloseWaitingDialogButton.gameObject.SetActive(true);

		Vector3 current = CloseWaitingDialogButton.transform.localPosition;
		current.x = 3.5f;
		CloseWaitingDialogButton.transform.localPosition = current;

		CustomerSupportButton.gameObject.SetActive(false);
	}

	void WaitingDialogClose()
	{
		// After a success the purchase is reported and the whole dialog closes. In sale mode a
		// failure closes it too, because there is no list behind the overlay. Otherwise only the
		// overlay hides, so the player can pick again.
		if(successfulPurchase)
		{
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip,
				1,
				0,
				-1);
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/PayoutSound") as AudioClip,
				1,
				0,
				-1);

			if(OnPurchaseComplete != null)
			{
				OnPurchaseComplete(this, EventArgs.Empty);
			}
			Close();
		}
        else if (SaleMode)
        {
            Close();
        }

        HideDialog();
	}

	public void Setup(string source, bool saleMode = false)
    {
        // This only hides elements; Open applies the full sale or normal visibility either way.
        if (saleMode)
        {
            TitleText.gameObject.SetActive(false);
            SubtitleText.gameObject.SetActive(false);
            BuyButton.gameObject.SetActive(false);
        }
        
        this.SaleMode = saleMode;

        this.Source = source;
	}

	public override void Open()
	{
        base.Open();

        // Init runs on every Open but builds the rows only the first time.
        Init();

        LastPurchaseCanceled = false;
		HideDialog();
        Content.SetActive(true);

        // Tracking stuff
        StatsManager.Instance.LogEvent("buyPageView",
            new Dictionary<string, object>() {
                { "source", Source },
                { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() }
        }, false, 0L, true, 0d, StatTarget.All);

        if (SaleMode)
        {
            CloseButton.gameObject.SetActive(false);
            BuyButton.gameObject.SetActive(false);
            TitleText.gameObject.SetActive(false);
            SubtitleText.gameObject.SetActive(false);
            foreach (PurchaseButton button in Buttons)
            {
                button.gameObject.SetActive(false);
            }
        }
        else
        {
            CloseButton.gameObject.SetActive(true);
            BuyButton.gameObject.SetActive(true);
            TitleText.gameObject.SetActive(true);
            SubtitleText.gameObject.SetActive(true);
            foreach (PurchaseButton button in Buttons)
            {
                button.gameObject.SetActive(true);
            }
        }
	}

    /// <summary>
    /// OnClose fires before base.Close, and it also fires after a success because
    /// WaitingDialogClose routes through here.
    /// </summary>
    public override void Close()
    {
        Content.SetActive(false);

        if (OnClose != null)
        {
            OnClose(this, EventArgs.Empty);
        }

        if (LastPurchaseCanceled && !SaleMode)
        {
            AdManager.Instance.TriggerAdHook("sale_after_abandon_purchase");
        }

        base.Close();
    }
}
