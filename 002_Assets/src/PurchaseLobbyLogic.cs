/*
 * Opens a purchase dialog from a lobby button and passes the outcome on through two Action
 * properties that other components, such as VIPLobbyLogic, assign. When VIPPurchaseDialog.CanShow
 * is true the VIP dialog is shown; otherwise a standard PurchaseDialog is created, set up for the
 * lobby and queued. Both paths route completion to OnPurchaseComplete and closing to
 * OnPurchaseClose.
 */
using System;
using UnityEngine;

public class PurchaseLobbyLogic : MonoBehaviour
{
    public tk2dUIItem PurchaseButton;
    public GameObject OptionalScaledParent;

    public Action OnPurchaseComplete
    {
        get;
        set;
    }

    public Action OnPurchaseClose
    {
        get;
        set;
    }

    private UILogic UI
    {
        get;
        set;
    }

    private void Start ()
    {
        UI = FindObjectOfType<UILogic> ();

        PurchaseButton.OnClick += PurchaseButton_OnClick;
    }

    private void PurchaseButton_OnClick ()
    {
        if (VIPPurchaseDialog.CanShow()) 
        {
            VIPPurchaseDialog dialog = UI.ShowVIPPurchaseDialog("lobby");
            if (dialog != null) 
            {
                dialog.OnPurchaseComplete += PurchaseDialog_OnPurchaseComplete;
                // The VIP dialog's close is caught on its close button. The completion handler is
                // removed first so that this dialog no longer reaches this component, and then the
                // close is relayed with a null sender.
                dialog.CloseButton.OnClick += () => {
                    dialog.OnPurchaseComplete -= PurchaseDialog_OnPurchaseComplete;
                    PurchaseDialog_OnClose(null, EventArgs.Empty);
                };
            }
        } 
        else 
        {
            PurchaseDialog purchaseDialog = UI.DialogManager.CreateDialog<PurchaseDialog> ("PurchaseDialogContainer");
            purchaseDialog.Setup ("lobby", false);
            purchaseDialog.OnPurchaseComplete += PurchaseDialog_OnPurchaseComplete;
            purchaseDialog.OnClose += PurchaseDialog_OnClose;
            UI.DialogManager.Queue (purchaseDialog, false);

            if (OptionalScaledParent != null)
            {
                // After reparenting, local scale is reset to 1 and local z to 0, so the dialog
                // inherits the parent's scale and lies on its plane.
                purchaseDialog.transform.parent = OptionalScaledParent.transform;
                purchaseDialog.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                Vector3 localPos = purchaseDialog.transform.localPosition;
                purchaseDialog.transform.localPosition = new Vector3(localPos.x, localPos.y, 0.0f);
            }
        }
    }

    private void PurchaseDialog_OnClose (object sender, System.EventArgs e)
    {
        // The null checks cover the case where no listener has been assigned.
        if (OnPurchaseClose != null)
        {
            OnPurchaseClose();
        }
    }

    private void PurchaseDialog_OnPurchaseComplete (object sender, System.EventArgs e)
    {
        if (OnPurchaseComplete != null)
        {
            OnPurchaseComplete();
        }
    }
}
