/*
 * Shows the active sale from SaleManager: the discount, a countdown and one purchase button per
 * package, with old and new prices and optional VIP points. Start fills the labels, wires the
 * buttons and starts a once-per-second check that refreshes the timer and closes the dialog when
 * the sale ends. A purchase click hands the chosen package to a PurchaseDialog, which is either
 * passed in through Initialize or created on demand. That dialog's OnPurchaseComplete closes this
 * one, and Close detaches the handler, raises OnClosed and destroys any store dialog this class
 * created.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class SaleDialog : DialogView
{
    public Transform scaleRoot;

    public tk2dTextMesh PercentageDiscount;
    public tk2dTextMesh SaleTimer;
    public tk2dUIItem CloseButton;
    public tk2dUIItem[] PurchaseButtons;
    public tk2dTextMesh[] CreditAmount;
    public tk2dTextMesh[] WasCost;
    public tk2dTextMesh[] NowCost;
    public tk2dTextMesh[] VIPPointText;

    public event Action OnClosed;

    protected PurchaseDialog PurchaseDialog;
    protected GameObject PurchaseDialogGO;

    /// <summary>
    /// The caller's handler, kept so OnPurchaseClick can rebuild the store dialog and attach it
    /// again.
    /// </summary>
    private EventHandler ExternalOnPurchaseComplete;

    private void Start()
    {
        var sale = SaleManager.Instance.ActiveSale;

        // The discount is a fraction: 0.25 shows as 25% with OFF on the next line.
        PercentageDiscount.text = string.Format("{0}%\nOFF", sale.PercentageDiscount*100f);
        PercentageDiscount.Commit();

        CloseButton.OnClick += CloseButton_OnClick;
        for (int i = 0; i < PurchaseButtons.Length; i++)
        {
            // A copy of the loop variable, so each button's lambda keeps its own index instead of
            // sharing the last value of i.
            int capturedIndex = i;
            PurchaseButtons[i].OnClick += () => OnPurchaseClick(capturedIndex);

            // Experiment values are one-based: experiment 1 picks Packages[0], and i picks the
            // package for button i, so each row needs at least as many packages as there are
            // buttons.
            int experimentIndex = UserManager.Instance.GetExperiment(sale.Experiment) - 1;
            var package = sale.Packages[experimentIndex][i];
            CreditAmount[i].text = string.Format(Util.NFI, "{0:N}", package.Amount);
            CreditAmount[i].Commit();
            // Costs are stored in hundredths: 499 shows as 4.99.
            WasCost[i].text = string.Format("{0:0.00}", package.DisplayHighCost / 100f);
            WasCost[i].Commit();
            NowCost[i].text = string.Format("{0:0.00}", package.Price / 100f);
            NowCost[i].Commit();

            // VIP labels are optional per button; buttons past the end of VIPPointText get none.
            if (i < VIPPointText.Length)
            {
                if (VIPPurchaseDialog.CanShow())
                {
                    var vipConfig = PlatformConstants.GetConfig<VIPConfig>();

                    VIPPointText[i].gameObject.SetActive(true);
                    VIPPointText[i].text = string.Format("+{0:n0} VIP", vipConfig.GetPointsEarned(package.Price));
                }
                else
                {
                    VIPPointText[i].gameObject.SetActive(false);
                }
            }
        }

        StartCoroutine(SaleCheckCoroutine());

        // Remembers the authored scale, collapses to zero, then grows back over half a second as
        // an opening animation.
        Vector3 scale = scaleRoot.localScale;
        scaleRoot.localScale = Vector3.zero;
        HOTween.To(scaleRoot, 0.5f, new TweenParms().Prop("localScale", scale));
    }

    public void Initialize(PurchaseDialog purchaseDialog)
    {
        PurchaseDialog = purchaseDialog;
        PurchaseDialog.OnPurchaseComplete += OnPurchaseComplete;
    }

    public void Initialize(EventHandler onPurchaseComplete)
    {
        ExternalOnPurchaseComplete = onPurchaseComplete;

        // The store dialog is created only once per SaleDialog and starts hidden until a purchase
        // queues it.
        if (PurchaseDialogGO == null)
        {
            var uiLogic = (UILogic) FindObjectOfType(typeof (UILogic));
            PurchaseDialog = uiLogic.DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialogContainer");
            PurchaseDialogGO = PurchaseDialog.gameObject;
            PurchaseDialogGO.gameObject.SetActive(false);
        }

        // Both handlers run on completion: this one closes the sale dialog, and the external one
        // notifies the caller.
        PurchaseDialog.OnPurchaseComplete += OnPurchaseComplete;
        PurchaseDialog.OnPurchaseComplete += ExternalOnPurchaseComplete;
    }

    private void Update()
    {
    }

    private IEnumerator SaleCheckCoroutine()
    {
        while (true)
        {
            // A null ActiveSale means the sale is over, so the dialog closes itself.
            if (SaleManager.Instance.ActiveSale != null)
            {
                string timeRemaining = SaleManager.Instance.FormatRemainingTime(SaleManager.Instance.ActiveSale);
                // The text is committed only when the formatted time changes, not on every tick.
                if (timeRemaining != SaleTimer.text)
                {
                    SaleTimer.text = timeRemaining;
                    SaleTimer.Commit();
                }
            }
            else
            {
                Close();
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    public void OnPurchaseComplete(object source, EventArgs args)
    {
        Close();
    }

    public void OnPurchaseClick(int idx)
    {
        var sale = SaleManager.Instance.ActiveSale;

        // A failed purchase closes the store dialog, so a later offer makes it again.
        if (PurchaseDialog == null)
            Initialize(ExternalOnPurchaseComplete);
        PurchaseDialog.Setup(sale.Key, true);

        var uiLogic = (UILogic) FindObjectOfType(typeof (UILogic));
        uiLogic.DialogManager.Queue(PurchaseDialog, true);

        // Same experiment lookup as Start, so the Id matches the package whose prices were shown
        // on button idx.
        int experimentIndex = UserManager.Instance.GetExperiment(sale.Experiment) - 1;
        PurchaseDialog.Purchase(sale.Packages[experimentIndex][idx].Id);
    }

    /// <summary>
    /// Hides DialogView.Close with new, so this cleanup runs only when Close is called through a
    /// SaleDialog reference; the calls inside this class do that.
    /// </summary>
    public new void Close()
    {
        if (PurchaseDialog != null)
        {
            PurchaseDialog.OnPurchaseComplete -= OnPurchaseComplete;
        }

        if (OnClosed != null)
        {
            OnClosed();
        }

        if (PurchaseDialogGO != null)
        {
            // Only a store dialog created by the EventHandler overload is destroyed; one passed in
            // directly is left to whoever passed it.
            Destroy(PurchaseDialogGO);
        }

        base.Close();
    }

    private void CloseButton_OnClick()
    {
        Close();
    }
}
