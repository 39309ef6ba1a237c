/*
 * Lazily created singleton that downloads the cross-promotion config, picks one promo the user may
 * see and preloads its images. LoadFromWeb fetches the platform-specific JSON. PopulateConfigData
 * keeps only promos that have the required keys and at least eight usable entries, then calls
 * CheckForValidPromo. That check skips payers and selects the first promo whose buckets hold the
 * user's MultiPromoSplit variant and whose click and view counts are under their limits, shuffling
 * its entries and setting Loaded. PreloadImages then fills a URL-keyed image cache and raises
 * OnPreloadComplete once eight images are stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using MiniJSON;
using UnityEngine;

public class MultiPromoConfig
{
    /// <summary>
    /// Part of the remote path, so changing it points the download at a different config folder.
    /// </summary>
    public const string CONFIG_VERSION = "V_2.0";
    public const string CONFIG_NAME = "MPromo.txt";

    private static MultiPromoConfig instance;
    private Dictionary<string, Texture2D> LoadedImages = new Dictionary<string, Texture2D>();

    public List<MultiPromo> MultiPromos = new List<MultiPromo>();
    public MultiPromo ValidMultiPromo;
    public bool Loaded;
    public bool Preloaded;

    public event Action OnPreloadComplete;

    private MultiPromoConfig()
    {
    }

    public static MultiPromoConfig Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MultiPromoConfig();
            }
            return instance;
        }
    }

    public System.Collections.IEnumerator LoadFromWeb()
    {

        // Try to load the remote config. This config resides on the server.
        string remotePath = PlatformConstants.REMOTE_BASE + "/MultiPromos/" + CONFIG_VERSION + "/Release/" + Util.GetPlatformString() + CONFIG_NAME;
        using (var remoteFile = new WWW(remotePath))
        {
            yield return remoteFile;

            // Any parse or cast failure is logged; promos added before the failure stay in the
            // list.
            try
            {
                var onWebConfigObject = LoadDeserializedConfigObjectFromWeb(remoteFile);
                if (onWebConfigObject != null)
                {
                    PopulateConfigData(onWebConfigObject);
                }
            }

            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }

    /// <summary>
    /// Returns null on a download error, or when the body is not a JSON object.
    /// </summary>
    public Dictionary<string, object> LoadDeserializedConfigObjectFromWeb(WWW remoteFile)
    {
        if (String.IsNullOrEmpty(remoteFile.error))
        {
            var configobject = Json.Deserialize(remoteFile.text) as Dictionary<string, object>;
            return configobject;
        }

        return null;
    }

    /// <summary>
    /// Appends to MultiPromos rather than replacing it, so loading twice adds the promos again.
    /// </summary>
    public void PopulateConfigData(Dictionary<string, object> configObject)
    {
        if (configObject.ContainsKey("multi_promos") == false)
        {
            return;
        }

        List<object> promoObjects = configObject["multi_promos"] as List<object> ;
        foreach(object promoObject in promoObjects)
        {
            Dictionary<string, object> promoDict = (Dictionary<string, object>)promoObject;

            MultiPromo multiPromo = new MultiPromo();

            if (promoDict.ContainsKey("promo_id") == false || promoDict.ContainsKey("user_buckets") == false || promoDict.ContainsKey("entries") == false)
            {
                continue;
            }
            
            multiPromo.PromoID = promoDict["promo_id"] as string;
            // When the limits are absent, a promo may be viewed 4 times and clicked once.
            multiPromo.ViewLimit = promoDict.ContainsKey("view_limit") ? Util.IntFromObject(promoDict["view_limit"]) : 4;
            multiPromo.ClickLimit = promoDict.ContainsKey("click_limit") ? Util.IntFromObject(promoDict["click_limit"]) : 1;
            multiPromo.IncludedUserBuckets = promoDict.ContainsKey("user_buckets") ? ExplodeIntCSV(promoDict["user_buckets"] as string) : new List<int>();
            
            List<MultiPromoEntry> entries = new List<MultiPromoEntry>();
            List<object> entryObjects = promoDict["entries"] as List<object> ;

            foreach(object entryObject in entryObjects)
            {
                Dictionary<string, object> entryDict = (Dictionary<string, object>)entryObject;

                MultiPromoEntry entry = new MultiPromoEntry();

                if(entryDict.ContainsKey("url") == false || entryDict.ContainsKey("asset") == false || entryDict.ContainsKey("entry_id") == false || entryDict.ContainsKey("game_code") == false)
                {
                    continue;
                }


                entry.EntryID = entryDict["entry_id"] as string;
                entry.LinkURL = entryDict["url"] as string;
                entry.ImageURL = entryDict["asset"] as string;

                // Entries that promote this app itself are dropped, so they do not count toward
                // the eight-entry minimum.
                if(entryDict["game_code"] as string == PlatformConstants.APP_PREFIX)
                {
                    continue;
                }

                entry.GameCode = entryDict["game_code"] as string;
                entries.Add(entry);
            }

            multiPromo.Entries = entries;

            // With 10 entries of which 3 are skipped, 7 remain and the promo is discarded.
            if(entries.Count >= 8)
            {
                MultiPromos.Add(multiPromo);
            }
        }

        // Check for a valid promo.
        CheckForValidPromo();
    }

    public void CheckForValidPromo()
    {
        User User = UserManager.Instance.User;

        // Don't show promos to paying users.
        if(User.Stats.PayerStatus)
        {
            return;
        }

        // Iterate through the promos and find one where the user is eligible to view it and is in the user bucket.
        ValidMultiPromo = MultiPromos.Find(p => 
                                           { 
                                                // A promo listing buckets "1,3" is chosen only for
                                                // users whose variant is 1 or 3.
                                                bool isInUserBucket = p.IncludedUserBuckets.Contains(UserManager.Instance.CalculateVariant("MultiPromoSplit", 100));
                                                // Both counters are kept per promo ID: with the
                                                // defaults, a user who has viewed it 3 times still
                                                // passes (3 < 4), 4 views block it, and a single
                                                // recorded click blocks it.
                                                bool isUnderViewLimit = User.GetResource("MPromoClick_" + p.PromoID).Count < p.ClickLimit && User.GetResource("MPromoView_" + p.PromoID).Count < p.ViewLimit;

                                                return isUnderViewLimit && isInUserBucket;
                                            }
         );

        if(ValidMultiPromo != null)
        {
            // The shuffle also decides which eight images PreloadImages downloads.
            ValidMultiPromo.Entries.Shuffle();
            Loaded = true;
        }
    }

    public void PreloadImages()
    {
        // An empty cache starts the downloads; a full cache of eight only raises the completion
        // event again, and a partly filled cache does nothing.
        if(LoadedImages.Count == 0)
        {
            UnityEngine.MonoBehaviour mono = UnityRunner.Instance;
            for(int i = 0; i < ValidMultiPromo.Entries.Count && i < ValidMultiPromo.Entries.Count && i < 8; i ++)
            {
                mono.StartCoroutine(PreloadEntryImage(ValidMultiPromo.Entries[i].ImageURL));
            }
        }
        else if(LoadedImages.Count == 8)
        {
            if(OnPreloadComplete != null)
            {
                OnPreloadComplete();
            }
        }
    }

    public System.Collections.IEnumerator PreloadEntryImage(string image)
    {
        using (var imageDownload = new WWW(image))
        {
            yield return imageDownload;

            if(String.IsNullOrEmpty(imageDownload.error))
            {
                ImageLoadComplete(image, imageDownload);
            }
        }
    }

    void ImageLoadComplete(string url, WWW data)
    {
        // Keyed by URL, so two entries that share one image URL count only once toward the eight.
        LoadedImages[url] = data.texture;

        if(LoadedImages.Count == 8)
        {
            Preloaded = true;
            if(OnPreloadComplete != null)
            {
                OnPreloadComplete();
            }
        }
    }

    public Texture GetImageForEntry(MultiPromoEntry entry)
    {
        if(LoadedImages.ContainsKey(entry.ImageURL))
        {
            return LoadedImages[entry.ImageURL];
        }

        return null;
    }

    /// <summary>
    /// Splits "1,2,5" into [1, 2, 5]; Convert.ToInt32 throws on a non-numeric part, and
    /// LoadFromWeb's catch logs it.
    /// </summary>
    List<int> ExplodeIntCSV(string source)
    {
        List<int> result = new List<int>();
        string[] r = source.Split(',');

        foreach (string p in r)
        {
            result.Add(Convert.ToInt32(p));
        }


        return result;
    }

}
