/*
 * Shows a lobby card for the player's membership tier and opens the membership dialog when it is
 * tapped. Initialize must run first, because it finds the shared UI and builds the first card. On
 * each tap, the card compares the current tier with the last one the player saw and passes the
 * result to the dialog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class VIPLobbyView
{
    public tk2dUIItem VIPCardButton;
    public GameObject[] VIPCardTierPrefab;
    public GameObject ModalBG;
    public Transform CardHolder;
    public Transform FlyFromPosition;

    /// <summary>
    /// Set by Initialize and again on every tap, so it holds the tier computed most recently.
    /// </summary>
    public int LastVIPTier { get; private set; }
    private UILogic UI;
    private GameObject VIPCardInstance { get; set; }

	public void Initialize()
	{
	    UI = (UILogic) UnityEngine.Object.FindObjectOfType(typeof (UILogic));
	    if (this.ModalBG == null && UI != null)
	    {
            ModalBG = UI.ModalBG;
	    }

	    bool canShow = VIPPurchaseDialog.CanShow();

	    if (this.VIPCardButton != null)
	    {
            if (canShow)
            {
                VIPMemberDialog.TryGrandFatherReward();

                var config = PlatformConstants.GetConfig<VIPConfig>();
                int tier = UserManager.Instance.User.CalculateVIPTier(config.Tiers);
                LastVIPTier = tier;
                UpdateVIPCard(tier);
                this.VIPCardButton.OnClick += () =>
                {
                    StatsManager.Instance.LogEvent("VIPOverviewView", new Dictionary<string, object>() {{"source", "lobby"}});
                    ShowVIPMemberCard();
                };
            }
            else
            {
                VIPCardButton.gameObject.SetActive(false);
            }	        
	    }
	}

    public void UpdateVIPCard(int vipTier)
    {
        // The old card is destroyed first, so the view keeps at most one card instance.
        if (this.VIPCardInstance != null)
        {
            UnityEngine.Object.Destroy(this.VIPCardInstance); 
        }

        // The tier is used as an index into the prefab array. A tier at or above its length leaves
        // no card, because the old one is already gone.
        if (vipTier < VIPCardTierPrefab.Length)
        {
            GameObject vipCard = UnityEngine.Object.Instantiate(VIPCardTierPrefab[vipTier]) as GameObject;
            vipCard.transform.parent = this.VIPCardButton.transform;
            vipCard.transform.localPosition = Vector3.zero;

            // Without a holder, the card stays under the button and is scaled by 24 instead.
            if (CardHolder != null)
            {
                vipCard.transform.parent = CardHolder;
                vipCard.transform.localPosition = Vector3.zero;
            }
            else
            {
                vipCard.transform.localScale = new Vector3(24, 24, 24);
            }

            this.VIPCardInstance = vipCard;
        }
    }

    public void ShowVIPMemberCard()
    {
        int vipTier = UserManager.Instance.User.CalculateVIPTier();
        LastVIPTier = vipTier;
        bool isTierIncreased = false;

        // Any difference from the stored tier counts as a change. The stored tier is then updated,
        // so the next tap passes false.
        if (vipTier != UserManager.Instance.User.LastSeenVIPTier())
        {
            isTierIncreased = true;
            UserManager.Instance.User.SetLastSeenVIPTier(vipTier);
        }

        // The card's transform becomes the fallback and is kept for later taps.
        if (FlyFromPosition == null)
            FlyFromPosition = VIPCardInstance.transform;

        var membership = UI.ShowVIPMemberDialog(isTierIncreased, FlyFromPosition.position);
    }
}
