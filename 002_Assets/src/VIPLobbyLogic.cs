/*
 * Drives the lobby's VIP card and lounge button and reacts to purchases made through a
 * PurchaseLobbyLogic on the same GameObject. Start subscribes to that component's completion and
 * close actions and initializes the card. It shows the lounge button only when VIP content and VIP
 * purchasing are both enabled. A completed purchase updates the card to the recalculated tier. On
 * close, a tier that differs from the card's last tier is logged as a level-up and the member card
 * is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class VIPLobbyLogic : MonoBehaviour
{
    public VIPLobbyView VIPCardView;
    public tk2dUIItem VIPLoungeButton;

    private PurchaseLobbyLogic PurchaseLogic
    {
        get;
        set;
    }

    //---------------------------------------------------------------
    private void Start ()
    {
        // GetComponent searches only this GameObject; without a PurchaseLobbyLogic here, the
        // purchase handlers are never attached.
        PurchaseLogic = GetComponent<PurchaseLobbyLogic> ();

        if (PurchaseLogic != null)
        {
            PurchaseLogic.OnPurchaseComplete += OnPurchaseComplete;
            PurchaseLogic.OnPurchaseClose += OnPurchaseClose;
        }

        bool isEnabled = VIPPurchaseDialog.CanShow();

        VIPCardView.Initialize ();

        if (VIPLoungeButton != null)
        {
            bool showLoungeButton =  VIPMemberDialog.CanShowVIPContent();
            showLoungeButton = showLoungeButton && isEnabled;

            VIPLoungeButton.gameObject.SetActive(showLoungeButton);

            if(showLoungeButton)
            {
                VIPLoungeButton.OnClick += () => {
                    // Analytics
                    StatsManager.Instance.LogEvent("vipLobbyEnterClick", new Dictionary<string, object>(), false, 0L, false, 0.0, StatTarget.All);
                    
                    // Load the vip lounge page
                    Application.LoadLevel ("VIPLounge");
                };
            }
        }
    }

    private void OnPurchaseClose ()
    {
        if(VIPPurchaseDialog.CanShow())
        {
            int newTier = VIPUserEx.CalculateVIPTier(UserManager.Instance.User);
            
            // if we're a new tier show the tier dialog
            if (newTier != VIPCardView.LastVIPTier)
            {
                StatsManager.Instance.LogEvent("vipLevelUp", new Dictionary<string, object>{
                    {"vipTier", newTier}}, false, 0L, false, 0.0, StatTarget.All);

                VIPCardView.ShowVIPMemberCard();
            }
        }
    }

    private void OnPurchaseComplete ()
    {
        if(VIPPurchaseDialog.CanShow())
        {
            int tier = VIPUserEx.CalculateVIPTier (UserManager.Instance.User);
            VIPCardView.UpdateVIPCard (tier);
        }
    }

    void OnDestroy()
    {
        // Unsubscribes so that the sibling component no longer calls into this destroyed one.
        if (PurchaseLogic != null)
        {
            PurchaseLogic.OnPurchaseComplete -= OnPurchaseComplete;
            PurchaseLogic.OnPurchaseClose -= OnPurchaseClose;
        }
    }
}
