/*
 * Offers two quick-buy credit packages when the player runs out. Init picks the packages from
 * PlatformConstants.OOCv2Packages using experiment flags, puts the larger quantity in slot 1 and
 * fills in prices, struck-through prices and amounts. Tapping a slot creates a PurchaseDialog in
 * sale mode, hands it the caller's completion handler, queues it and starts buying that package
 * id. See More opens the full purchase dialog. Every exit goes through CloseDialog, which closes
 * and then raises OnClose.
 */
using System;
using System.Collections;
using UnityEngine;

public class OutOfCreditsDialogV2 : DialogView
{
	public tk2dTextMesh Title;
	public tk2dTextMesh Description;
	public tk2dTextMesh Slot1Text;
	public tk2dTextMesh Slot2Text;

    public tk2dTextMesh CrossedOffText1;
	public GameObject SaleSprite1;

    public tk2dTextMesh CrossedOffText2;
    public GameObject SaleSprite2;

	public tk2dUIItem Slot1Button;
	public tk2dUIItem Slot2Button;

	public tk2dUIItem SeeMoreButton;

	public tk2dUIItem XButton;

	public System.Action OnClose;
    
    /// <summary>
    /// Init supplies this handler and attaches it to each PurchaseDialog this dialog spawns, so the
    /// caller hears about completion from the purchase flow itself.
    /// </summary>
    private EventHandler ExternalOnPurchaseComplete;

    PurchasePackage Package1;
    PurchasePackage Package2;
	
	// Use this for initialization
	void Start ()
	{
		// The X button is optional here; the other three buttons must be assigned.
		if(XButton != null)
		{
			XButton.OnClick += XButton_Click;
		}

		Slot1Button.OnClick += SlotButton1_Click;
		Slot2Button.OnClick += SlotButton2_Click;
		SeeMoreButton.OnClick += SeeMoreButton_Click;
	}
    
    public void Init(EventHandler onPurchaseComplete)
    {
        this.ExternalOnPurchaseComplete = onPurchaseComplete;
        // Slot 1 starts as package 0. Slot 2 is package 2 when Sale40Off1 is 1, otherwise package
        // 3 when Sale40Off2 is 1 or 2, otherwise package 1. Sale40Off1 wins if both are set.
        if (Util.HasOOCv2Config())
        {
            Package1 = PlatformConstants.OOCv2Packages[0];
            int s40p1 = UserManager.Instance.GetExperiment("Sale40Off1");
            int s40p2 = UserManager.Instance.GetExperiment("Sale40Off2");
            if (s40p1 == 1)
            {
                Package2 = PlatformConstants.OOCv2Packages[2];
            }
            else if (s40p2 == 1 || s40p2 == 2)
            {
                Package2 = PlatformConstants.OOCv2Packages[3];
            }
            else
            {
                Package2 = PlatformConstants.OOCv2Packages[1];
            }
        }

        // Swaps the packages so slot 1 shows the larger quantity. If package 0 has 5000 and the
        // chosen second package has 10000, the 10000 package moves to slot 1.
        if (Package2.Quantity > Package1.Quantity)
        {
            PurchasePackage temp = Package1;
            Package1 = Package2;
            Package2 = temp;
        }

        GenericButton button = Slot1Button.GetComponent<GenericButton>();
        // Prices are stored in cents, so a DisplayHighCost of 1999 and a Price of 999 show as
        // $19.99 struck through and $9.99 on the button. The sale badge appears only for sale
        // packages.
        if (Package1 is SalePackage)
        {
            SalePackage sp = (SalePackage)Package1;

            CrossedOffText1.text = "$" + string.Format("{0:0.00}", sp.DisplayHighCost / 100f);
            button.SetText("$" + string.Format("{0:0.00}", sp.Price / 100f));
            Slot1Text.text = String.Format(Util.NFI, "{0:N}", sp.Amount);

            SaleSprite1.gameObject.SetActive(true);
        }
        else if (Package1 is LegacyPurchasePackage)
        {
            LegacyPurchasePackage lp = (LegacyPurchasePackage)Package1;
            button.SetText("$" + string.Format("{0:0.00}", lp.Price / 100f));
            Slot1Text.text = String.Format(Util.NFI, "{0:N}", lp.Amount);
            SaleSprite1.gameObject.SetActive(false);
        }

        GenericButton button2 = Slot2Button.GetComponent<GenericButton>();
        if (Package2 is SalePackage)
        {
            SalePackage sp = (SalePackage)Package2;

            CrossedOffText2.text = "$" + string.Format("{0:0.00}", sp.DisplayHighCost / 100f);
            button2.SetText("$" + string.Format("{0:0.00}", sp.Price / 100f));
            Slot2Text.text = String.Format(Util.NFI, "{0:N}", sp.Amount);

            SaleSprite2.gameObject.SetActive(true);
        }
        else if (Package2 is LegacyPurchasePackage)
        {
            LegacyPurchasePackage lp = (LegacyPurchasePackage)Package2;
            button2.SetText("$" + string.Format("{0:0.00}", lp.Price / 100f));
            Slot2Text.text = String.Format(Util.NFI, "{0:N}", lp.Amount);
            SaleSprite2.gameObject.SetActive(false);
        }
    }

	private void XButton_Click()
	{
		CloseDialog();
	}

    private void SlotButton1_Click()
    {
        string ID = Package1.Id;
        // The purchase dialog is created and queued through the scene's UILogic. Setup runs before
        // Purchase so the purchase coroutine reads the right source and sale-mode layout.
        UILogic LogicInstance = (UILogic)FindObjectOfType(typeof(UILogic));
        PurchaseDialog ButtonPurchaseDialog = LogicInstance.DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialogContainer");
        ButtonPurchaseDialog.Setup("ooCreditsDialogV2", true);
        ButtonPurchaseDialog.OnPurchaseComplete += ExternalOnPurchaseComplete;
        LogicInstance.DialogManager.Queue(ButtonPurchaseDialog, true);
        ButtonPurchaseDialog.Purchase(ID);

        CloseDialog();
    }

    private void SlotButton2_Click()
    {
        string ID = Package2.Id;
        UILogic LogicInstance = (UILogic)FindObjectOfType(typeof(UILogic));
        PurchaseDialog ButtonPurchaseDialog = LogicInstance.DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialogContainer");
        ButtonPurchaseDialog.Setup("ooCreditsDialogV2", true);
        ButtonPurchaseDialog.OnPurchaseComplete += ExternalOnPurchaseComplete;
        LogicInstance.DialogManager.Queue(ButtonPurchaseDialog, true);
        ButtonPurchaseDialog.Purchase(ID);

        CloseDialog();
    }

	private void SeeMoreButton_Click()
	{
		// Closes first, so OnClose fires before the full purchase dialog is shown.
		CloseDialog();
        UILogic LogicInstance = (UILogic)FindObjectOfType(typeof(UILogic));
        LogicInstance.ShowPurchaseDialog("ooCreditsDialog");
	}

	private void CloseDialog()
	{
		Close();

		if(OnClose != null)
		{
			OnClose();
		}
	}
}
