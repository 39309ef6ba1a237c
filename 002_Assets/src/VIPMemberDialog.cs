using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The VIP membership card: the player's tier, points, the bonuses of the tier and the points
/// still needed for the next one. When the tier has just gone up, the card flies in from the
/// lobby card that opened it and a banner celebrates the new tier.
/// TryGrandFatherReward credits, once per player, the VIP points of purchases made before VIP
/// points existed: the credits bought (Stats.SumPurchases) turn back into dollars at the config's
/// GrandFatherCreditsPerDollar. CanShowVIPContent tells if the player has a tier above the first,
/// which opens the members' content (the VIP lounge).
/// </summary>
public class VIPMemberDialog : DialogView
{
	public const string GrandFatherFlag = "VIPGrandFathered";

	public tk2dTextMesh TierNameText;
	public tk2dTextMesh PointsText;
	public tk2dTextMesh NextTierText;
	public tk2dTextMesh CreditBonusText;
	public tk2dTextMesh DailyBonusText;
	public GameObject CardHolder;
	public GameObject[] CardTierPrefab;
	public GameObject NewTierBanner;
	public tk2dUIItem CloseButton;
	public tk2dUIItem BuyButton;

	public event Action OnClosed;

	private GameObject CardInstance { get; set; }
	private bool TierIncreased { get; set; }
	private Vector3 FlyFrom { get; set; }

	public static void TryGrandFatherReward()
	{
		var user = UserManager.Instance.User;
		VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
		if (config == null || user.HasFlag(GrandFatherFlag))
		{
			return;
		}

		user.SetFlag(GrandFatherFlag);

		if (config.GrandFatherCreditsPerDollar > 0 && user.Stats.SumPurchases > 0)
		{
			int dollars = (int)Math.Round(user.Stats.SumPurchases / config.GrandFatherCreditsPerDollar);
			int points = dollars * config.PointsEarnedPerDollar;
			if (points > 0)
			{
				VIPUserEx.AddVIPPoints(user, points, "grandfather");
				StatsManager.Instance.LogEvent("vipGrandFatherReward", new Dictionary<string, object> { { "points", points.ToString() } });
			}
		}

		UserManager.Instance.Save(true);
	}

	public static bool CanShowVIPContent()
	{
		VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
		if (config == null)
		{
			return false;
		}
		return UserManager.Instance.User.CalculateVIPTier(config.Tiers) > 0;
	}

	void Start()
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick += CloseButton_OnClick;
		}
		if (BuyButton != null)
		{
			BuyButton.OnClick += BuyButton_OnClick;
		}
	}

	public void Init(bool isTierIncreased, Vector3 flyFrom)
	{
		TierIncreased = isTierIncreased;
		FlyFrom = flyFrom;

		VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
		int tierIndex = UserManager.Instance.User.CalculateVIPTier(config.Tiers);
		VIPTier tier = config.Tiers[tierIndex];
		double vipPoints = UserManager.Instance.User.GetVIPPoints();

		if (TierNameText != null)
		{
			TierNameText.text = tier.Name.ToUpper() + " VIP";
		}
		if (PointsText != null)
		{
			PointsText.text = string.Format("{0:n0}", vipPoints);
		}
		if (CreditBonusText != null)
		{
			CreditBonusText.text = string.Format("{0:p0}", tier.CreditBonusPercent);
		}
		if (DailyBonusText != null)
		{
			DailyBonusText.text = string.Format("{0:p0}", tier.DailyBonusPercent);
		}
		if (NextTierText != null)
		{
			if (tierIndex + 1 < config.Tiers.Length)
			{
				VIPTier next = config.Tiers[tierIndex + 1];
				NextTierText.gameObject.SetActive(true);
				NextTierText.text = string.Format("Just {0:n0} more points to {1} VIP", next.PointRequirement - (int)vipPoints, next.Name);
			}
			else
			{
				NextTierText.gameObject.SetActive(false);
			}
		}

		if (CardInstance != null)
		{
			Destroy(CardInstance);
			CardInstance = null;
		}
		if (CardHolder != null && tierIndex < CardTierPrefab.Length)
		{
			GameObject card = Instantiate(CardTierPrefab[tierIndex]) as GameObject;
			card.transform.parent = CardHolder.transform;
			card.transform.localPosition = Vector3.zero;
			card.transform.localScale = Vector3.one;
			CardInstance = card;
		}

		if (NewTierBanner != null)
		{
			NewTierBanner.SetActive(isTierIncreased);
		}
	}

	public override void Open()
	{
		base.Open();

		if (TierIncreased && CardInstance != null)
		{
			// the new card flies from the lobby card into the dialog
			Vector3 cardPosition = CardInstance.transform.position;
			CardInstance.transform.position = FlyFrom;
			HOTween.To(CardInstance.transform, 0.6f, new TweenParms()
				.Prop("position", cardPosition)
				.Ease(EaseType.EaseOutBack));
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
		}
		else
		{
			HOTween.From(transform, 0.3f, new TweenParms()
				.Prop("localScale", new Vector3(0.2f, 0.2f, 0.2f))
				.Ease(EaseType.EaseOutBack));
		}
	}

	private void CloseButton_OnClick()
	{
		Close();
		if (OnClosed != null)
		{
			OnClosed();
		}
	}

	private void BuyButton_OnClick()
	{
		CloseButton_OnClick();
		UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));
		ui.ShowVIPPurchaseDialog("vipMemberDialog");
	}
}
