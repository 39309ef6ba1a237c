using System;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// One row of the VIP store: the credits of a package (with the base amount before the tier's
/// bonus when they differ), its price and the VIP points it earns. The buy button raises
/// OnBuyClick with the package shown.
/// </summary>
public class VIPPackageRow : MonoBehaviour
{
	public tk2dTextMesh CreditsText;
	public tk2dTextMesh BaseCreditsText;
	public tk2dTextMesh PriceText;
	public tk2dTextMesh PointsText;
	public tk2dUIItem BuyButton;

	public event Action<VIPPackage> OnBuyClick;

	public VIPPackage Package { get; private set; }

	void Awake()
	{
		if (BuyButton != null)
		{
			BuyButton.OnClick += BuyButton_OnClick;
		}
	}

	public void Populate(VIPPackage package, VIPConfig config, bool animate)
	{
		Package = package;

		if (CreditsText != null)
		{
			CreditsText.text = string.Format("{0:n0}", package.Credits);
			CreditsText.Commit();
		}
		if (BaseCreditsText != null)
		{
			BaseCreditsText.gameObject.SetActive(package.BaseCredits != package.Credits);
			BaseCreditsText.text = string.Format("{0:n0}", package.BaseCredits);
			BaseCreditsText.Commit();
		}
		if (PriceText != null)
		{
			PriceText.text = "$" + string.Format("{0:0.00}", package.Price / 100f);
			PriceText.Commit();
		}
		if (PointsText != null)
		{
			PointsText.text = string.Format("+{0:n0} VIP Points", package.PointsEarned);
			PointsText.Commit();
		}

		if (animate)
		{
			HOTween.From(transform, 0.4f, new TweenParms()
				.Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))
				.Ease(EaseType.EaseOutBack));
		}
	}

	private void BuyButton_OnClick()
	{
		if (OnBuyClick != null && Package != null)
		{
			OnBuyClick(Package);
		}
	}
}
