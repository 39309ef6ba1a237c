using System.Collections.Generic;
using System.Linq;
using Assets.Payments;
using UnityEngine;

/// <summary>
/// Manages various purchase operations.
/// Abstract away the underlying payment platform.
/// </summary>
public class PurchaseManager
{
    public PurchaseManager(List<PurchasePackage> allPackages)
    {
        this.Packages = allPackages;
        this.PaymentPlatform = new GooglePaymentPlatform(Packages.ToArray());
    }

    /// <summary>
    /// Gets the payment platform used to make purchases.
    /// </summary>
    /// <value>The platform.</value>
    private PaymentPlatform PaymentPlatform { get; set; }

    /// <summary>
    /// Gets the available packages.
    /// </summary>
    /// <value>The packages.</value>
    public List<PurchasePackage> Packages { get; private set; }

    /// <summary>
    /// Init the packages, if desired.
    /// </summary>
    public void InitPackages()
    {
        PaymentPlatform.InitPackages(Packages.Select(p => p.Id).ToArray());
    }

    public PurchaseAttempt Purchase(string id, string source)
    {
        var package = Packages.FirstOrDefault(p => p.Id == id);

        if (package == null)
        {
            return PurchaseAttempt.CreateFailed("Invalid package id: " + id);
        }

        return Purchase(package, source);
    }

    public PurchaseAttempt Purchase(PurchasePackage package, string source)
    {
        StatsManager.Instance.LogEvent("buyPageClickPackage", new Dictionary<string, object>
        {
            { "source", source },
            { "packageID", package.Id },
            { "credits", package.Quantity.ToString() },
            { "price", package.Price.ToString() },
            { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() }
        });

        //start a new purchase
        var attempt = new PurchaseAttempt { Package = package, Source = source };

        //might not be init, so re-init if needed
        if (!PaymentPlatform.DidInit)
        {
            InitPackages();
        }

        this.PaymentPlatform.Purchase(attempt);

        return attempt;
    }

    /// <summary>
    /// Gets the packages of a given type.
    /// </summary>
    /// <returns>The packages.</returns>
    /// <typeparam name="T">package type.</typeparam>
    public T[] GetPackages<T>() where T : PurchasePackage
    {
        var type = typeof(T);
        return Packages.Where(p => p.GetType() == type).Cast<T>().ToArray();
    }

    /// <summary>
    /// Gets the legacy packages selected for this user
    /// </summary>
    /// <returns>The selected legacy packages for this user.</returns>
    public List<LegacyPurchasePackage> GetLegacyPackages()
    {
        var packageExperiment = UserManager.Instance.GetExperiment("Packages");

        var packages = GetPackages<LegacyPurchasePackage>().Where(p => p.ExperimentVariant == packageExperiment).ToList();
        packages.Sort((a, b) => a.ButtonIndex.CompareTo(b.ButtonIndex));

        return packages;
    }
}
