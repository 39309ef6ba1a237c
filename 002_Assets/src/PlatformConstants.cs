/*
 * Holds the app's static configuration: identifiers and URLs, the purchasable credit packages, a
 * timed sale, incentive settings and a list of service configuration objects. Field initializers
 * build the packages and PurchaseManager. The static constructor then fills PlatformConfigs and
 * the incentives. All of this runs once, before any static member is first used. GetConfig looks a
 * configuration up by its exact runtime type, and GetPackageNames lists the ids of the manager's
 * packages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Parse;
using UnityEngine;

public class PlatformConstants
{
    /// <summary>
    /// Holds configuration objects of unrelated types, which is why it is a List&lt;object&gt;;
    /// read it through GetConfig.
    /// </summary>
    private static List<object> PlatformConfigs = new List<object>();
    public static IPersistence[] Persistence = { new LocalFilePersistence() };
    public static List<Incentive> RetentionIncentives;
    public static Incentive AfterNoonIncentive;

    public static string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
    public static string FACEBOOK_STAGING_APP_ID = "YOUR_FACEBOOK_STAGING_APP_ID";
    public static string FACEBOOK_LIKE_URL = "https://www.facebook.com/pages/Gameshow-Slots/000000000000000";
    public static string APP_PREFIX = "gs";
    public static string LINK_SCHEME = "SlotsGameshow";
    public static string GAME_VERSION = "1.0.1";
    public static string STATS_GAME_VERSION = "1.0.3";
    public static string APP_TYPE = "slots";
    public static string REMOTE_BASE = "https://assets.example";
    /// <summary>
    /// Static initializers run in textual order, so REMOTE_BASE must stay above this line. Moved
    /// below it, REMOTE_BASE would still be null here and this value would lose its base.
    /// </summary>
    public static string REMOTE_GAME_BASE = REMOTE_BASE + "/SlotsGameshow";
    public static string SUPPORT_EMAIL = "support@mail.example";
    public static string SUPPORT_FAQ = "https://help.example/hc/en-us";
    public static string HIGHEST_WIN_LEADERBOARD_NAME = "GSHighestWinLeaderboard";

    /// <summary>
    /// Kept in a field because the same instance appears in both PurchaseManager's list and
    /// OOCv2Packages. It must stay above both initializers, or they would receive null. The id
    /// embeds the third and fifth arguments, here 130000 and 499.
    /// </summary>
    static LegacyPurchasePackage legacyPackage499 = new LegacyPurchasePackage(
        APP_PREFIX + "_credits_130000_499",
        100000f,
        130000f,
        30f,
        499f,
        4,
        0,
        0);

    static LegacyPurchasePackage legacyPackage999 = new LegacyPurchasePackage(
        APP_PREFIX + "_credits_300000_999",
        200000f,
        300000f,
        50f,
        999f,
        3,
        0,
        0);

    /// <summary>
    /// Six legacy packages, then six CreditPackage entries whose price and credit values repeat the
    /// legacy ones, for example 9999f and 8000000 for the largest.
    /// </summary>
    public static PurchaseManager PurchaseManager = new PurchaseManager(
        new List<PurchasePackage>()
    {
        new LegacyPurchasePackage(
            APP_PREFIX + "_credits_8000000_9999",
            2000000f,
            8000000f,
            300f,
            9999f,
            0,
            0,
            0),
        new LegacyPurchasePackage(
            APP_PREFIX + "_credits_2500000_4999",
            1000000f,
            2500000f,
            150f,
            4999f,
            1,
            0,
            0),
        new LegacyPurchasePackage(
            APP_PREFIX + "_credits_900000_1999",
            400000f,
            900000f,
            125f,
            1999f,
            2,
            0,
            0),
        legacyPackage999,
        legacyPackage499,
        new LegacyPurchasePackage(
            APP_PREFIX + "_credits_40000_199",
            40000f,
            40000f,
            0f,
            199f,
            5,
            0,
            0),
        new CreditPackage(APP_PREFIX + "_highestroller", 9999f, 8000000),
        new CreditPackage(APP_PREFIX + "_highroller", 4999f, 2500000),
        new CreditPackage(APP_PREFIX + "_popular", 1999f, 900000),
        new CreditPackage(APP_PREFIX + "_spinning", 999f, 300000),
        new CreditPackage(APP_PREFIX + "_ante", 499f, 130000),
        new CreditPackage(APP_PREFIX + "_snack", 199f, 40000)

    });

    /// <summary>
    /// In each sale package the third argument is about 60% of the fourth (1199 / 1999 ≈ 0.60), in
    /// line with the 0.4f passed to the Sale below.
    /// </summary>
    static SalePackage saleForty1199 = new SalePackage(
        APP_PREFIX + "_credits_900000_1199_sale40off",
        900000f,
        1199f,
        1999f);

    static SalePackage saleForty1999 = new SalePackage(
        APP_PREFIX + "_credits_2250000_1999_sale40off",
        2250000f,
        1999f,
        3499f);

    static SalePackage saleForty2999 = new SalePackage(
        APP_PREFIX + "_credits_2500000_2999_sale40off",
        2500000f,
        2999f,
        4999f);

    static SalePackage saleForty9999 = new SalePackage(
        APP_PREFIX + "_credits_14000000_9999_sale40off",
        14000000f,
        9999f,
        16999f);


    /// <summary>
    /// The sale takes TimeSpans of one hour and 48 hours, plus two alternative lists of three
    /// packages. The two lists share their first and last packages and differ only in the middle
    /// one.
    /// </summary>
    public static List<Sale> Sales = new List<Sale>()
    {
        new Sale(
            "Sale40Off2",
            "Sale40Off2",
            0.4f,
            3,
            new TimeSpan(1, 0, 0),
            new TimeSpan(48, 0, 0),
            new List<List<SalePackage>>()
            {
                new List<SalePackage>()
                {
                    saleForty1199,
                    saleForty2999,
                    saleForty9999
                },
                new List<SalePackage>()
                {
                    saleForty1199,
                    saleForty1999,
                    saleForty9999
                }
            })
    };

    /// <summary>
    /// Built from the package fields above, so it must stay below them. The OOCv2Config added in
    /// the static constructor receives this same list.
    /// </summary>
    public static List<PurchasePackage> OOCv2Packages = new List<PurchasePackage>()
    {
        legacyPackage499, legacyPackage999, saleForty1199, saleForty1199
    };

    public static double StartingCredits = 25000;

    /// <summary>
    /// Runs after every static field initializer, so the packages and OOCv2Packages already exist
    /// when they are handed to the configs here.
    /// </summary>
    static PlatformConstants()
    {
        PlatformConfigs.Add(new FlurryConfig("YOUR_FLURRY_KEY_1", "YOUR_FLURRY_KEY_2"));
        PlatformConfigs.Add(new AdjustConfig("YOUR_ADJUST_APP_TOKEN"));
        PlatformConfigs.Add(new ChartboostConfig("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE"));
        PlatformConfigs.Add(new GooglePaymentConfig("YOUR_GOOGLE_PLAY_PUBLIC_KEY"));
        PlatformConfigs.Add(new AdMobConfig("YOUR_ADMOB_UNIT_ID"));
        PlatformConfigs.Add(new RateAppConfig("market://details?id=com.CalreTro.GameshowSlots"));
        PlatformConfigs.Add(new ApplovinConfig());

        RetentionIncentives = new List<Incentive>()
        {
            new RetentionIncentive().Init(1, 25000, 11000),
            new RetentionIncentive().Init(2, 25000, 12000),
            new RetentionIncentive().Init(3, 25000, 13000),
            new RetentionIncentive().Init(5, 25000, 14000),
            new RetentionIncentive().Init(7, 25000, 15000)
        };

        AfterNoonIncentive = new NoonIncentive().Init(10000);

        {
            // Add Analytics
            PlatformConfigs.Add(new AmplitudeConfig("YOUR_AMPLITUDE_KEY_1", "YOUR_AMPLITUDE_KEY_2"));
            PlatformConfigs.Add(new ParseConfig("YOUR_PARSE_KEY_1", "YOUR_PARSE_KEY_2", "YOUR_PARSE_KEY_3"));
            PlatformConfigs.Add(new BugsnagConfig("YOUR_BUGSNAG_API_KEY", Bugsnag.LogSeverity.Error));
        
            // Facebook Gift Config
            PlatformConfigs.Add(new FacebookGiftConfig()
            {
                Gifts = new List<OpenGraphGift>()
                {
                    new OpenGraphGift()
                    {
                        ObjectId = "YOUR_OPEN_GRAPH_OBJECT_ID",
                        Title = "Send Credits to your friends",
                        Message = "Gift free credits to your friends",
                        Data = "{\"type\":\"credits\"}"
                    }
                }
            });
        }

        // Tiers are listed in ascending PointRequirement, from 0 to 1,000,000. Each tier has equal
        // credit and daily bonus values, running from 0.0f up to 0.75f.
        PlatformConfigs.Add(new VIPConfig()
        {
            PointsEarnedPerDollar = 100,
            GrandFatherCreditsPerDollar = 45022.51f,
            Tiers = new VIPTier[]
            {
                new VIPTier()
                {
                    Name = "Bronze",
                    CreditBonusPercent = 0.0f,
                    DailyBonusPercent = 0.0f,
                    PointRequirement = 0
                },
                new VIPTier()
                {
                    Name = "Silver",
                    CreditBonusPercent = 0.1f,
                    DailyBonusPercent = 0.1f,
                    PointRequirement = 1000
                },               
                new VIPTier()
                {
                    Name = "Gold",
                    CreditBonusPercent = 0.2f,
                    DailyBonusPercent = 0.2f,
                    PointRequirement = 4000
                },
                new VIPTier()
                {
                    Name = "Sapphire",
                    CreditBonusPercent = 0.3f,
                    DailyBonusPercent = 0.3f,
                    PointRequirement = 20000
                },
                new VIPTier()
                {
                    Name = "Emerald",
                    CreditBonusPercent = 0.4f,
                    DailyBonusPercent = 0.4f,
                    PointRequirement = 50000
                },
                new VIPTier()
                {
                    Name = "Diamond",
                    CreditBonusPercent = 0.50f,
                    DailyBonusPercent = 0.50f,
                    PointRequirement = 100000
                },
                new VIPTier()
                {
                    Name = "Black",
                    CreditBonusPercent = 0.75f,
                    DailyBonusPercent = 0.75f,
                    PointRequirement = 1000000
                }
            }
        });

        PlatformConfigs.Add(new OOCv2Config()
        {
            OOCv2PurchasePackage = OOCv2Packages
        });
    }

    /// <summary>
    /// Matches with GetType() == typeof(ConfigType), so a subclass instance is never returned when
    /// its base type is requested. The first exact match wins, and null is returned when none is
    /// registered.
    /// </summary>
    public static ConfigType GetConfig<ConfigType>() where ConfigType : class
    {
        if (PlatformConfigs == null)
        {
            return null;
        }

        Type type = typeof(ConfigType);        
        return PlatformConfigs.FirstOrDefault(config => config.GetType() == type) as ConfigType;
    }

    public static string[] GetPackageNames()
    {
        // Returns one Id per package of PurchaseManager, in the order of its Packages.
        return PurchaseManager.Packages.Select(p => p.Id).ToArray();
    }
}
