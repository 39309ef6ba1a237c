/*
 * Shows the user's VIP tier badge and an animated bar toward the next tier. Populate looks up the
 * tier from VIPConfig, instantiates its badge prefab and calls UpdateBar. UpdateBar sets the texts
 * and a starting value, then uses HOTween to fade in the glow sprites, count CurrentVIPPoints up
 * to the user's total and fade the sprites out. Range and PointRequirement from UpdateBar are read
 * on every CurrentVIPPoints set.
 */
using System;
using System.Linq;
using Engine;
using Engine.Config;
using UnityEngine;
using Assets.SlotMachineLogic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class VIPToasterView : ToasterView
{
    public GameObject VIPBadge;
    public tk2dTextMesh BarValueText;

    public tk2dSlicedSprite GlowBarSprite;
    public tk2dSlicedSprite BrightBarSprite;
    public tk2dSlicedSprite ColorBarSprite;
    public tk2dSlicedSprite BlackBarSprite;
    public GameObject[] VIPCardTierPrefab;

    /// <summary>
    /// Points between the current and next tier. It is zero at the top tier because the next tier
    /// is clamped to the current one.
    /// </summary>
    private int Range;
    private int PointRequirement;
    private Vector2 BarWidthDimensions;
    /// <summary>
    /// Holds the fade-out tween while it runs and is cleared when it completes.
    /// </summary>
    private Tweener existingExpGrow;

    private float barAlpha;
    private double currentVIPPoints;

    public override void Populate(ToasterConfig config)
    {
        base.Populate(config);

        // The black bar's size is captured as the full width before any resize, and
        // UpdateBarByPercent scales from it, so Populate must run before UpdateBar.
        BarWidthDimensions = BlackBarSprite.dimensions;
        ImageSprite.gameObject.SetActive(false);

        VIPConfig vc = PlatformConstants.GetConfig<VIPConfig>();
        int curVIPTier = UserManager.Instance.User.CalculateVIPTier(vc.Tiers);

        // A tier with no matching prefab gets no badge.
        if (curVIPTier < VIPCardTierPrefab.Length)
        {
            GameObject tierCard = (GameObject)GameObject.Instantiate(VIPCardTierPrefab[curVIPTier]);
            tierCard.transform.parent = VIPBadge.transform;
            tierCard.transform.localPosition = new Vector3(0,0,0);
            tierCard.transform.localScale = new Vector3(18f, 18f,18f);
        }

        double vipPoints = UserManager.Instance.User.GetVIPPoints();
        UpdateBar(vc.Tiers, vipPoints);
    }

    public void UpdateBar(VIPTier[] tiers, double vipPoints)
    {
        float barDelay = 1f;
        
        // Defaults to the last tier. The first tier above index 0 whose requirement exceeds the
        // points selects the one before it. Example: requirements 0, 1000 and 5000 with 2500
        // points give tier 1 and next tier 2. The array must not be empty.
        int curVIPTierIndex = tiers.Length - 1;
		for (int i = 1; i < tiers.Length; i++)
        {
		    if (vipPoints < tiers[i].PointRequirement)
            {
				curVIPTierIndex = i - 1;
				break;
			}
		}

	    var nextVIPTierIndex = curVIPTierIndex + 1;
		// At the top tier, next equals current, so Range is 0 and progress stays 0.
		if (nextVIPTierIndex >= tiers.Length) 
        {
			nextVIPTierIndex = tiers.Length - 1;
		}

		var curVIPTier = tiers[curVIPTierIndex];
		var nextVIPTier = tiers[nextVIPTierIndex];

        TitleText.text = string.Format("VIP TIER: {0}", curVIPTier.Name);
        DescriptionText.text = string.Format("NEXT TIER: {0:n0}", nextVIPTier.PointRequirement);

        // Looks up the VIPPoints entry for the user's level. The starting display value subtracts
        // that entry's Points from the total, but never drops below the current tier's
        // requirement.
        var lastLevelConfig = GameConfig.Instance.VIPPoints.FirstOrDefault(p => p.Level == UserManager.Instance.User.Level.LevelNum);

        CurrentVIPPoints = Math.Max(curVIPTier.PointRequirement,(int)vipPoints - (int)lastLevelConfig.Points);
        PointRequirement = nextVIPTier.PointRequirement;
		Range = nextVIPTier.PointRequirement - curVIPTier.PointRequirement;

		float progress = 0;
		if (Range != 0)
        {
			// This is the share of the tier range still remaining. Example: tiers 1000 to 5000
			// with 2000 points gives 3000/4000 = 0.75 of the width. It is recomputed here because
			// the assignment above ran the setter before Range and PointRequirement were updated.
			progress = (float)(PointRequirement - (int)CurrentVIPPoints) / Range;
		}

	    UpdateBarByPercent(progress);

        BarAlpha = 0f;
        GlowBarSprite.gameObject.SetActive(true);
        BrightBarSprite.gameObject.SetActive(true);
        BarValueText.text = string.Format("{0:n0}", CurrentVIPPoints);

        // HOTween sets properties by name, so these strings must match BarAlpha and
        // CurrentVIPPoints. Both tweens start after the same 1.4 second delay.
        HOTween.To(this, 0.2f, new TweenParms().Delay(barDelay + 0.4f).Prop("BarAlpha", 1f));

        HOTween.To(this, 1f, new TweenParms().Delay(barDelay + 0.4f)
            .Prop("CurrentVIPPoints", new PlugDouble(vipPoints))
            .OnComplete(() =>
                        {
                            // The fade-out is chained to the count-up's completion and finally
                            // hides the glow sprites.
                            existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
                                .Prop("BarAlpha", 0f)
                                .OnComplete(()=>
                                {
                                    BrightBarSprite.gameObject.SetActive(false);
                                    GlowBarSprite.gameObject.SetActive(false);
                                    existingExpGrow = null;
                                }));
                        }
                    )
        );
	}

    public void UpdateBarByPercent(float barPercent)
    {
        // Only the width is scaled, from the width captured in Populate.
        BlackBarSprite.dimensions = new Vector2(BarWidthDimensions.x * barPercent, BarWidthDimensions.y);
    }

    public float BarAlpha
    {
        get { return barAlpha; }
        // The null checks let HOTween drive alpha even when a glow sprite is unassigned.
        set
        {
            barAlpha = value;
            if (GlowBarSprite != null)
            {
                GlowBarSprite.color = new Color(1,1,1,value);
            }
            if (BrightBarSprite != null)
            {
                BrightBarSprite.color = new Color(1, 1, 1, value);
            }
        }
    }

    public double CurrentVIPPoints
    {
        get { return currentVIPPoints; }
        // Every set, including each tween step, recomputes the bar from Range and PointRequirement
        // and commits the text mesh.
        set
        {
            currentVIPPoints = value;
            float percent = 0;
            if (Range != 0)
            {
                percent = (float)(PointRequirement - (int)CurrentVIPPoints) / Range;
            }

            UpdateBarByPercent(percent);

            if (BarValueText != null)
            {
                BarValueText.text = string.Format("{0:n0}", currentVIPPoints);
                BarValueText.Commit();
            }
        }
    }
}
