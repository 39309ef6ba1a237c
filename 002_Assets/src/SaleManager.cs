/*
 * Decides which configured sale a user sees and for how long, using per-sale timestamps stored on
 * the user. IsEligible gates on level and experiment, then runs a cycle from the timestamp: active
 * for Duration, off for Cooldown, then restarted; stamping and restarting save the user.
 * ActiveSale and FormatRemainingTime both go through it, so merely asking can start a sale.
 * SalePackage adds a display high cost to a purchase package.
 */
using UnityEngine;
using Engine;
using System;

public class SaleManager
{
    public SaleManager() { }
    protected static SaleManager instance = null;
    public static SaleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaleManager();
            }
            return instance;
        }
    }

    public Sale ActiveSale
    {
        get
        {
            // Returns the first eligible sale in configured order and stops there, so later sales
            // are neither checked nor stamped.
            foreach (Sale sale in PlatformConstants.Sales)
            {
                if (IsEligible(sale))
                {
                    return sale;
                }
            }

            return null;
        }
    }

    public string FormatRemainingTime(Sale sale)
    {
        if (!IsEligible(sale))
        {
            return "N/A"; 
        }

        DateTime timestamp = UserManager.Instance.User.SaleTimestamps[sale.Key];
        DateTime endTime = timestamp + sale.Duration;
        TimeSpan remainingTime = endTime - DateTime.UtcNow;

        // Example: 2 h 5 m 9 s left gives "2:05:09"; 45 m 3 s gives "45:03"; exactly one hour
        // falls to the second form as "60:00".
        if (remainingTime.TotalHours > 1.0)
        {
            //If more than 1 hour, H:MM:SS
            return string.Format("{0}:{1:00}:{2:00}", (int)Math.Floor(remainingTime.TotalHours), remainingTime.Minutes, remainingTime.Seconds);
        }
        else
        {
            //If less than 1 hour, MM:SS
            return string.Format("{0:00}:{1:00}", (int)Math.Floor(remainingTime.TotalMinutes), remainingTime.Seconds);
        }
    }

    public bool HasSeen(Sale sale)
    {
        return UserManager.Instance.User.SaleTimestamps.ContainsKey(sale.Key);
    }

    public bool IsEligible(Sale sale)
    {
        if (UserManager.Instance.User.Level.LevelNum < sale.MinimumLevel)
        {
            return false;
        }

        // An experiment value of 0 excludes the user; a sale with no experiment skips this check.
        if (!string.IsNullOrEmpty(sale.Experiment) && UserManager.Instance.GetExperiment(sale.Experiment) == 0)
        {
            return false;
        }

        if (!UserManager.Instance.User.SaleTimestamps.ContainsKey(sale.Key))
        {
            //If the sale hasn't been shown to the user at all, set the timestamp and save it.
            UserManager.Instance.User.SaleTimestamps[sale.Key] = DateTime.UtcNow;
            UserManager.Instance.Save(true);
            return true;
        }

        DateTime timestamp = UserManager.Instance.User.SaleTimestamps[sale.Key];
        TimeSpan sincePurchase = DateTime.UtcNow - timestamp;

        // Example with a 2-day Duration and 5-day Cooldown: days 0 to 2 after the stamp are
        // active, days 2 to 7 inactive, and any later check restamps to now and starts a new run.
        if (sincePurchase <= sale.Duration)
        {
            //The sale is still running
            return true;
        }

        if (sincePurchase <= sale.Duration + sale.Cooldown)
        {
            //The sale is over and cooling down
            return false;
        }

        //The cooldown is over, start the sale again.
        UserManager.Instance.User.SaleTimestamps[sale.Key] = DateTime.UtcNow;
        UserManager.Instance.Save(true);
        return true;
    }
}

public class SalePackage : LegacyPurchasePackage
{
    public SalePackage(string productName, float creditAmount, float cost, float displayHighCost)
        : base(productName, 0f, creditAmount, 0f, cost, -1, 0d, -1)
    {
        this.DisplayHighCost = displayHighCost;
    }

    public float DisplayHighCost { get; private set; }
}
