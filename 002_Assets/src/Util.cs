/*
 * Static helpers shared by game code. They cover narrowing boxed numbers, credit display
 * formatting, parenting instantiated objects, fixed-offset and local time conversion, platform and
 * ad-config presence checks, and URL token substitution. The largest part is a coroutine that
 * downloads the remote bundle list and finds lobby cards that are neither in the local sprite
 * collection nor already cached at the right size. It downloads those cards, caches them in
 * RemoteLobbyCardMap and as PNG files, and only then promotes the new list as current.
 * RemoteLobbyCardMap is shared static state filled by that coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Engine;
using UnityEngine;
using System.Linq;

class Util
{
    public enum DecimalFormat
    {
        NoDecimals,
        OptionalDecimals,
        NoDecimalsOverMillion,
        ShowDecimals,
    }



    /// <summary>
    /// Format info with a comma group separator and no decimals. CreditFormat does not use it and
    /// formats with the current culture instead.
    /// </summary>
    public static NumberFormatInfo NFI = new NumberFormatInfo()
    {
        NumberGroupSeparator = ",",
        NumberDecimalDigits = 0,
    };

    /// <summary>
    /// Accepts only a boxed long, double or float. A boxed int or any other type throws, and null
    /// throws NullReferenceException from GetType. A double is narrowed to float and may lose
    /// precision.
    /// </summary>
    public static float FloatFromObject(object obj)
    {
        if (obj.GetType() == typeof(long))
        {
            return (long)obj;
        }
        else if (obj.GetType() == typeof(double))
        {
            return (float)(double)obj;
        }
        else if (obj.GetType() == typeof(float))
        {
            return (float)obj;
        }
        else
        {
            throw new Exception("Invalid type for FloatFromObject: " + obj.GetType());
        }
    }

    /// <summary>
    /// Null gives 0 and a boxed int is returned as is. A long is cut to int by an explicit cast, so
    /// in an unchecked context values outside the int range wrap.
    /// </summary>
    public static int IntFromObject(object obj)
    {
        if (obj == null)
        {
            return 0;
        }
        else if (obj.GetType() == typeof(long))
        {
            return (int)(long)obj;
        }
        else if (obj.GetType() == typeof(int))
        {
            return (int)obj;
        }
        else
        {
            throw new Exception("Invalid type for IntFromObject: " + obj.GetType());
        }
    }

    /// <summary>
    /// Millions take precedence over thousands, and each applies only above its threshold, so
    /// exactly 1,000,000 stays unscaled. Example: 2,340,000 with roundToMillions gives 2.34M under
    /// ShowDecimals and 2M under NoDecimals.
    /// </summary>
    public static string CreditFormat(double value, bool roundToThousands = false, bool roundToMillions = false, DecimalFormat decimals = DecimalFormat.NoDecimals)
    {
        string suffix = string.Empty;
        // The unscaled amount is kept so that NoDecimalsOverMillion tests the real value, not the
        // divided one.
        double originalValue = value;
        if (roundToMillions && value > 1000000)
        {
            suffix = "M";
            value = value / 1000000;
        }
        else if (roundToThousands && value > 1000)
        {
            suffix = "K";
            value = value / 1000;
        }

        // ShowDecimals has no case and keeps this default of true.
        bool showDecimals = true;
        switch (decimals)
        {
            case DecimalFormat.NoDecimals:
                showDecimals = false;
                break;
            case DecimalFormat.NoDecimalsOverMillion:
                if (originalValue > 1000000)
                {
                    showDecimals = false;
                }
                break;
            case DecimalFormat.OptionalDecimals:
                // Tests the scaled value. Example: 1,500 with roundToThousands becomes 1.5 and
                // shows 1.50K, while 2,000 shows 2K.
                if (value % 1 == 0)
                {
                    showDecimals = false;
                }
                break;
        }

        if (!showDecimals)
        {
            // The #,###0 pattern groups thousands with the current culture's separator and always
            // prints at least one digit, so 0 prints as 0.
            return string.Format("{0:#,###0}{1}", value, suffix);
        }

        return string.Format("{0:#,###0.00}{1}", value, suffix);
    }

    /// <summary>
    /// The clone's local position is read before reparenting and restored afterwards, and scale is
    /// reset to one. Setting transform.parent keeps the world position, so the prefab's local
    /// offset is kept under the new parent.
    /// </summary>
    public static GameObject InstantiateOnParent(GameObject original, Transform parentTransform)
    {
        var go = GameObject.Instantiate(original) as GameObject;
        var pos = go.transform.localPosition;
        go.transform.parent = parentTransform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = pos;
        return go;
    }

    //converts the server provided datetime (UTC) to a PST timestamp
    public static DateTime? ToPST(DateTime? utc)
    {
        // A null input is passed through as null.
        if (utc.HasValue)
        {
            return ToPST(utc.Value);
        }
        return null; 
    }

    /// <summary>
    /// Applies a fixed seven-hour offset whatever the date and keeps the input's Kind.
    /// </summary>
    public static DateTime ToPST(DateTime utc)
    {
        return utc.AddHours(-7);
    }

    //Returns the current time in PST 
    public static DateTime PSTNow()
    {
        // The same fixed offset, applied to the current UTC time.
        return DateTime.UtcNow.AddHours(-7);
    }

    public static DateTime Now()
    {
        return DateTime.Now;
    }

    public static DateTime ConvertToLocal(DateTime utc)
    {
        // SpecifyKind makes the value be read as UTC even if its Kind was Local or Unspecified, so
        // ToLocalTime always shifts it by the device offset.
        DateTime localtime = DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
		return localtime;
    }

    public static Platform GetPromoPlatform()
    {
        return Platform.Android;
    }

    /// <summary>
    /// Each Has check is true when GetConfig returns a non-null config of that type.
    /// </summary>
    public static bool HasApplovin()
    {
        return (PlatformConstants.GetConfig<ApplovinConfig>() != null); 
    }

    public static bool HasChartboost()
    {
        return (PlatformConstants.GetConfig<ChartboostConfig>() != null);
    }

    public static bool HasAmazonAds()
    {
        return (PlatformConstants.GetConfig<AmazonAdsConfig>() != null);
    }

    /// <summary>
    /// Each non-null argument replaces every occurrence of its bracketed token. A null argument
    /// leaves its token in the URL.
    /// </summary>
    public static string SetAdjustParams(string url, string campaign = null, string adgroup = null, string creative = null)
    {
        if (campaign != null)
        {
            url = url.Replace("[CAMPAIGN]", campaign);
        }
        if (adgroup != null)
        {
            url = url.Replace("[ADGROUP]", adgroup);
        }
        if (creative != null)
        {
            url = url.Replace("[CREATIVE]", creative);
        }
        return url;
    }

    public static string GetPlatformString()
    {
        return "Android";
    }

    public static bool HasLifestreetAds()
    {
        return (PlatformConstants.GetConfig<LifestreetConfig>() != null);
    }

    public static bool HasAdMobAds()
    {
        return (PlatformConstants.GetConfig<AdMobConfig>() != null);
    }

    public static bool HasOOCv2Config()
    {
        return (PlatformConstants.GetConfig<OOCv2Config>() != null);
    }

    /// <summary>
    /// Keyed by bundle name. A present key skips the download unless the card size changed between
    /// bundle lists.
    /// </summary>
    public static Dictionary<string, Texture2D> RemoteLobbyCardMap = new Dictionary<string, Texture2D>();  

    /// <summary>
    /// Runs as a Unity coroutine. A network error, an unreadable bundle file, a null texture or a
    /// disk write error ends it before promotion, so the previously saved bundle config stays
    /// current.
    /// </summary>
    public static IEnumerator TryDownloadBundleAndDependencies(RemoteAssetManager assetManager, tk2dSpriteCollectionData localLobbyCardSprites)
    {

        var bundlewww = new WWW((PlatformConstants.REMOTE_GAME_BASE) + "/Content/" +
                         PlatformConstants.GAME_VERSION + "/Bundles.bytes");
        yield return bundlewww;


        if (!string.IsNullOrEmpty(bundlewww.error))
        {
            Debug.Log("Could not load bundle file from net: " + bundlewww.error);
            yield break;
        }

        BundleConfig bundleConfig = null;

        try
        {
            var s = new MemoryStream(bundlewww.bytes);
            bundleConfig = new BundleConfig(s);;
            Debug.Log("Bundle file loaded from Net");
        }
        catch (Exception e)
        {
            Debug.LogError("Exception while retrieving bundle file from net:\n" + e.ToString());
            yield break;
        }

        if (localLobbyCardSprites == null)
        {
            Debug.Log("No Local Lobby Card Sprites defined in lobby so no way to check if any should be remotely downloaded");
            PromoteBundleToCurrent(bundleConfig, bundlewww.bytes);
            yield break;
        }

        var bundles = bundleConfig.Bundles;

        var remoteCards = new List<BundleDescription>();
        foreach (var bundle in bundles)
        {
            // Only bundles with no local sprite of the same name, where GetSpriteIdByName returns
            // -1, are checked. Such a card is fetched when its size differs between the user's
            // LastBundleConfig and the new list, or when no texture is cached yet.
            if (localLobbyCardSprites.GetSpriteIdByName(bundle.Name, -1) == -1)
            {
                var currentCardSize = GetMachineCardSizeForBundle(bundle.Name, UserManager.Instance.User.LastBundleConfig);
                var newCardSize = GetMachineCardSizeForBundle(bundle.Name, bundleConfig);
                var cardSizeChanged = (currentCardSize != newCardSize);
                if (cardSizeChanged || !RemoteLobbyCardMap.ContainsKey(bundle.Name))
                {
                    remoteCards.Add(bundle);
                    Debug.Log("Need to send HTTP request for remote lobby card: " + bundle.Name);
                }
            }
        }

        if (remoteCards.Count == 0)
        {
            PromoteBundleToCurrent(bundleConfig, bundlewww.bytes);
            yield break;
        }

        var bundleToCardMap = new Dictionary<BundleDescription, RemoteTexture>();
        var collection = new RemoteDownloadCollection();

        foreach (var remoteCardBundle in remoteCards)
        {   
            // The URL uses the card size from the new bundle list, and the bundle's Version is
            // passed to Load.
            var url = RemoteAssetManager.GetLobbyCardUrl(remoteCardBundle, GetMachineCardSizeForBundle(remoteCardBundle.Name, bundleConfig));
            var remoteTexture = assetManager.Load<RemoteTexture>(url, remoteCardBundle.Version);
            bundleToCardMap.Add(remoteCardBundle, remoteTexture);
            collection.Add(remoteTexture);
        }

        // Yields one frame at a time until the collection stops downloading.
        while (collection.IsDownloading)
        {
            yield return null;
        }

        if (collection.DidComplete())
        {
            try
            {
                foreach (var kvp in bundleToCardMap)
                {
                    // Stopping here leaves earlier cards already cached and written, but the new
                    // list is not promoted.
                    if (kvp.Value == null || kvp.Value.Texture == null)
                    {
                        yield break;
                    }
                    RemoteLobbyCardMap[kvp.Key.Name] = kvp.Value.Texture;
                    // The raw downloaded bytes are written as name.png in persistentDataPath, not
                    // re-encoded from the texture.
                    File.WriteAllBytes(Path.Combine(Application.persistentDataPath, kvp.Key.Name + ".png"), kvp.Value.WWW.bytes);
                }
            }
            catch (Exception e)
            {
                // this isn't a critical error. we'll just download the card again later. but still, log it for now.
                Debug.LogError("Failed to save remote lobby cards to disk: " + e.Message);
                yield break;
            }

            // Promotion happens only after every card is stored. When DidComplete is false nothing
            // is promoted.
            PromoteBundleToCurrent(bundleConfig, bundlewww.bytes);
        }
    }

    /// <summary>
    /// Returns Single for a null config, an empty name, or no layout mentioning the name. Otherwise
    /// the column is the name's IndexOf position within the first matching layout's MachineName,
    /// modulo CellsOnX. Example: position 7 with CellsOnX of 3 gives column 1.
    /// </summary>
    private static CardSize GetMachineCardSizeForBundle(string machineName, BundleConfig bundle)
    {
        if (bundle == null || string.IsNullOrEmpty(machineName))
        {
            return CardSize.Single;
        }

        var machineLayout = bundle.LobbyLayouts.FirstOrDefault(l=>l.MachineName.Contains(machineName));
        if (machineLayout == null)
        {
            return CardSize.Single;;
        }
        
        var machineIndex = machineLayout.MachineName.IndexOf(machineName);
        var columnIndex = machineIndex%LobbyLayoutConfig.CellsOnX;
        return machineLayout.GetSizeForColumn(columnIndex);
    }

    /// <summary>
    /// Stores the config on the user and writes the raw bytes it was parsed from to disk, so the
    /// saved file matches the in-memory config.
    /// </summary>
    static void PromoteBundleToCurrent(BundleConfig bundleConfig, byte[] bytes)
    {
        if(bundleConfig == null)
            return;

        UserManager.Instance.User.LastBundleConfig = bundleConfig;
        File.WriteAllBytes(Application.persistentDataPath + "/" + PreLobbyLogic.DISK_BUNDLE_BYTES_NAME, bytes);
    }
}
