/*
 * Runs a VIP store dialog: Initialize logs a page view, works out the player's tier and calls
 * Populate, which fills the package rows, bonus text, tier card, points and next-tier progress
 * from the tier's config entry. A row's buy click starts the TryBuy coroutine, which polls the
 * purchase attempt each frame and routes to the waiting, error or success display. On success the
 * dialog re-runs Populate with animation and raises OnPurchaseComplete. The Config and Populated
 * state set by the first Populate are reused by later calls, so Initialize must run before any
 * purchase.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;

public class VIPPurchaseDialog : DialogView 
{
    public tk2dTextMesh LevelNameText;
    public tk2dTextMesh PointsText;
    public tk2dTextMesh BonusPercentText;

    public tk2dUIItem CloseButton;

    public UnityEngine.GameObject CardPrefabHolder;

    public PurchaseMessageDialog MessageDialog;

    public PurchaseCelebrationDialog CelebrationDialog;

    public tk2dTextMesh PointsRemainingText;

    private GameObject CardInstance { get; set; }

    public VIPPackageRow[] PackageRows;

    /// <summary>
    /// The card prefab that maps to the current tier
    /// </summary>
    public GameObject[] CardTierPrefab;

    /// <summary>
    /// Determine if the VIP purchase dialog is eligible to be shown
    /// </summary>
    /// <returns><c>true</c>if VIP is eligible for display, otherwise <c>false</c></returns>
    public static bool CanShow()
    {
        // Both checks must pass: a VIPConfig must be registered and the "VIP" experiment value
        // must be non-zero.
        bool configExists = (PlatformConstants.GetConfig<VIPConfig>() != null);
        bool experimentLoaded = UserManager.Instance.GetExperiment("VIP") != 0;
        return configExists && experimentLoaded;
    }

    public event EventHandler OnPurchaseComplete;

    public event EventHandler OnCloseEvent;

    /// <summary>
    /// Whether the VIP Dialog has been populated
    /// </summary>
    private bool Populated { get; set; }

    /// <summary>
    /// The currently assigned VIP config
    /// </summary>
    private VIPConfig Config { get; set; }

    /// <summary>
    /// Calculate the VIP Achieved of the user and populte the VIP Dialog
    /// </summary>
    public void Initialize(string source)
    {
        // Before anything - make sure we can render this dialog

        // load up the config from PlatformConstants
        // Trigger Error message if the config is null
        VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
        if (config == null)
        {
            // Unlike CanShow, this does not check the experiment; a missing config throws instead
            // of returning quietly.
            throw new System.InvalidOperationException("Unable to show VIP Purchase dialog as no VIPConfig exists in PlatformConstants");
        }

        // start tracking at this point
        StatsManager.Instance.LogEvent("buyPageView", new Dictionary<string, object>{ {"source", source}, {"playerLevel", UserManager.Instance.User.Level.LevelNum.ToString()}});

        // evaluate points and figure out what the user can unlock
        int tierAchieved = UserManager.Instance.User.CalculateVIPTier(config.Tiers);

        // The config is stored by Populate and reused by ShowSuccess when it refreshes the dialog
        // after a purchase.
        Populate(tierAchieved, config);

        CloseButton.OnClick += OnClose;
    }

    public override void Open()
    {
        base.Open();
        this.AnimateIn();
    }

    /// <summary>
    /// Close the VIP Dialog.  
    /// </summary>
    public void OnClose()
    {
        if (OnCloseEvent != null)
        {
            // Listeners are told before base.Close runs, so they see the dialog while it is still
            // open.
            OnCloseEvent(this, EventArgs.Empty);
        }
        base.Close();
    }

    /// <summary>
    /// Populate the VIP Dialog, using the expected tier, as defined in VIPConfig, and config, if provided
    /// </summary>
    /// <param name="tierIndex">The index into VIPConfig.Tiers to populate.</param>
    /// <param name="config">VIPConfig that owns VIPTier, if provided will update the current VIPCardInformation.  Otherwise the current config will be used</param>
    /// <param name="animate">WHether the populated transition should be animated</param>
    public void Populate(int tierIndex, VIPConfig config, bool animate = false)
    {
        // A null config or tier list returns with nothing updated, and Populated stays as it was.
        if (config == null || config.Tiers == null) return;

        this.Config = config;

        // get the tier
        if (tierIndex < 0) tierIndex = 0;
        // Out-of-range indexes are clamped rather than rejected: with three tiers, index 5 becomes
        // 2 and -1 becomes 0.
        if (tierIndex >= config.Tiers.Length) tierIndex = config.Tiers.Length - 1;
        VIPTier tier = config.Tiers[tierIndex];

        // generate a package listing from the tier rules
        CreditPackage[] creditPackages = PlatformConstants.PurchaseManager.GetPackages<CreditPackage>();
        VIPPackage[] packages = tier.GetPackages(creditPackages, config.PointsEarnedPerDollar);
        if (packages == null)
        {
            throw new System.NullReferenceException("Packages not defined in VIPConfig for tier " + tierIndex);
        }
        // Rows and packages are paired by position, so the tier must define exactly as many
        // packages as the dialog has rows.
        if (this.PackageRows.Length != packages.Length)
        {
            throw new System.InvalidOperationException("VIPConfig tier " + tierIndex + " has " 
                                                      + packages.Length + " packages defined but the UI supports " 
                                                      + this.PackageRows.Length); 
        }

        // go through each package row and assign it 
        for (int i = 0; i < this.PackageRows.Length; i++)
        {
            VIPPackage package = packages[i];
            VIPPackageRow row = this.PackageRows[i];

            row.Populate(package, config, animate);
            // Populated is true after the first full run, so a refresh after a purchase does not
            // subscribe OnBuyClick to the rows a second time.
            if (!Populated)
            {
                // wire up the button callback
                row.OnBuyClick += OnBuyClick;
            }

        }

        // update the visual rep
        if (BonusPercentText != null)
        {
            // The bonus is held as a fraction, so with the "p0" format 0.25 shows as a
            // whole-number percentage of 25.
            BonusPercentText.text = string.Format("{0:p0}", tier.CreditBonusPercent);
        }

        // clean up any existing card instances
        if (tierIndex < CardTierPrefab.Length && CardPrefabHolder != null)
        {
            // The previous tier card is destroyed before the new one is made, so only one card
            // sits under the holder. If the tier has no prefab, the old card is left in place.
            if (CardInstance != null)
            {
                GameObject.Destroy(this.CardInstance);
            }

            // render the card/skin based on the tier index
            GameObject cardObject = Instantiate(CardTierPrefab[tierIndex]) as GameObject;

            cardObject.transform.parent = CardPrefabHolder.transform;
            cardObject.transform.localPosition = Vector3.zero;
            // The local position and scale are reset after parenting, so the card sits centred and
            // at unit size inside the holder.
            cardObject.transform.localScale = Vector3.one;

            this.CardInstance = cardObject;

        }

        // update the level name
        if (this.LevelNameText != null)
        {
            this.LevelNameText.text = tier.Name.ToUpper() + " VIP"; 
        }

        // update the points text
        double vipPoints = UserManager.Instance.User.GetVIPPoints();
        if (this.PointsText != null)
        {
            this.PointsText.text = string.Format("{0:n0}", vipPoints);
        }

        // update the points remaining
        double pointsRemaining = 0;
        if (tierIndex + 1 < config.Tiers.Length)
        {
            // The points are truncated before subtracting: if the next tier needs 5000 and the
            // player has 3200.7, this gives 5000 - 3200 = 1800.
            pointsRemaining = config.Tiers[tierIndex + 1].PointRequirement - (int)vipPoints;
        }
        if (this.PointsRemainingText != null)
        {
            // if there are no other tiers to acquire - hide
            if (pointsRemaining == 0)
            {
                // Zero means the top tier, where no next tier exists, so the progress line is
                // hidden.
                this.PointsRemainingText.gameObject.SetActive(false);
            }
            else
            {
                // show 
                var nextTier = config.Tiers[tierIndex + 1];
                this.PointsRemainingText.text = string.Format("Just {0:n0} more points to {1} VIP", pointsRemaining, nextTier.Name);
            }
        }

        this.Populated = true;
    }

    public void AnimateIn()
    {
        // Save because we may change it while animating, remember
        Vector3 finalScale = this.transform.localScale;
        // Scale down to 20%
        Vector3 newScale = this.transform.localScale;
        // The current scale is kept in finalScale, so a scale of 1 drops to 0.2 and then tweens
        // back up to 1 over 0.3 seconds.
        newScale.Scale(new Vector3(0.2f, 0.2f, 0.2f));
        this.transform.localScale = newScale;
        // Tween it to be larger
        HOTween.To(this.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", finalScale));
    }

    private void OnBuyClick(VIPPackage package)
    {
        Debug.Log("Purchasing package " + package.Key + " from ID:" + package.Id);
        // The purchase runs as a coroutine so the dialog keeps rendering while it waits on the
        // attempt.
        StartCoroutine(TryBuy(package));            
    }

    private IEnumerator TryBuy(VIPPackage package)
    {
        var attempt = PlatformConstants.PurchaseManager.Purchase(package, "VIPDialog");
        ShowWaiting(attempt);

        // The timeout uses UTC wall-clock time, so it does not depend on frame rate.
        DateTime timeout = DateTime.UtcNow + TimeSpan.FromSeconds(10);
        bool timedOut = false;

        while (attempt.State == PurchaseAttempt.PurchaseState.Processing)
        {
            // After 10 seconds the error is shown once. Because of the timedOut flag the loop
            // keeps polling, and a later result still leads to success or error below.
            if (DateTime.UtcNow >= timeout && !timedOut)
            {
                ShowError(attempt);
                timedOut = true;
            }
            // This yields one frame between checks of the attempt state.
            yield return null;
        }

        if (attempt.State == PurchaseAttempt.PurchaseState.Complete)
        {
            ShowSuccess(attempt);
        }
        else
        {
            // Any state other than Complete once the attempt leaves Pending, such as a failure, is
            // reported as an error.
            ShowError(attempt);
        }
    }

    public void ShowWaiting(PurchaseAttempt attempt)
    {
        if (this.MessageDialog != null)
        {
            MessageDialog.ShowWaiting();
        }
    }

    public void ShowSuccess(PurchaseAttempt attempt)
    {
        if (this.CelebrationDialog != null)
        {
            // The celebration dialog replaces the message dialog when one is assigned. Otherwise
            // the message dialog shows its own success state.
            if (this.MessageDialog != null) this.MessageDialog.gameObject.SetActive(false);
            this.CelebrationDialog.gameObject.SetActive(true);
        }
        else if (this.MessageDialog != null)
        {
            MessageDialog.ShowSuccess();
        }

        // Roll up sound
        // Play a sfx
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

        // congratulations payout stinger
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/PayoutSound") as AudioClip);
        

        // The tier is recalculated because the purchase may have added enough points to move the
        // player up. Populate is animated this time and keeps the config stored on the first run.
        Populate(UserManager.Instance.User.CalculateVIPTier(), this.Config, true);

        // notify listeners
        if (OnPurchaseComplete != null)
        {
            OnPurchaseComplete(this, EventArgs.Empty);
        }
    }

    private void ShowError(PurchaseAttempt attempt)
    {
        if (this.MessageDialog != null)
        {
            // The error is keyed by the package id carried on the attempt.
            MessageDialog.ShowError(attempt.Package.Id);
        }
    }
}
