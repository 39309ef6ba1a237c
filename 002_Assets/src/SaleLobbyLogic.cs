/*
 * Keeps a lobby sale button and its countdown in step with SaleManager's active sale. Start wires
 * up the button. If a sale is already running, it builds the sale incentive and opens the sale
 * dialog at once; otherwise the button starts hidden. A coroutine then polls once a second,
 * showing or hiding the button as sales begin and end and refreshing the countdown text.
 */
using System;
using System.Collections;
using UnityEngine;

public class SaleLobbyLogic : MonoBehaviour
{
    public tk2dUIItem SaleButton;
    public tk2dTextMesh SaleTimer;

    private UILogic UI
    {
        get;
        set;
    }

    //---------------------------------------------------------------
    private void Start ()
    {
        UI = FindObjectOfType<UILogic> ();

        SaleButton.OnClick += SaleButton_OnClick;

        if (SaleManager.Instance.ActiveSale != null)
        {
            // this line is heavy so only create incentive that has sales
            IncentiveManager.Instance.FlushAndCreateSaleIncentive();

            SaleDialog saleDialog = UI.ShowSaleDialog();
            saleDialog.Initialize(PurchaseDialog_OnPurchaseComplete);
        }
        else
        {
            SaleButton.gameObject.SetActive(false);
        }

        // Unity stops coroutines when this GameObject is deactivated or destroyed, so the endless
        // loop does not outlive the lobby.
        StartCoroutine(SaleCheckCoroutine());
    }

    //---------------------------------------------------------------
    private void SaleButton_OnClick ()
    {
        SaleDialog saleDialog = UI.ShowSaleDialog();
        saleDialog.Initialize(PurchaseDialog_OnPurchaseComplete);
    }

    //---------------------------------------------------------------
    private void PurchaseDialog_OnPurchaseComplete(object sender, EventArgs e)
    {

    }

    //---------------------------------------------------------------
    private IEnumerator SaleCheckCoroutine()
    {
        while (true)
        {
            // Sale
            if (SaleManager.Instance.ActiveSale != null)
            {
                // if sale appeared on this screen, _CreateSale is never called,
                // so this will update the timer accordingly (since it depends on alerts)
                if (!SaleButton.gameObject.activeSelf)
                {
                    SaleButton.gameObject.SetActive(true);
                }

                string timeRemaining = SaleManager.Instance.FormatRemainingTime(SaleManager.Instance.ActiveSale);
                // Text is written only when it has changed, followed by Commit so that the tk2d
                // mesh is rebuilt. Polling every second would otherwise rebuild it needlessly.
                if (timeRemaining != SaleTimer.text)
                {
                    SaleTimer.text = timeRemaining;
                    SaleTimer.Commit();
                }
            }
            else if (SaleButton.gameObject.activeSelf)
            {
                SaleButton.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
}
