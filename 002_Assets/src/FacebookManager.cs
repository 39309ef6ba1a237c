/*
 * Wraps Facebook SDK calls behind a lazily created singleton that caches the local user, the
 * invitable friends and the user's app requests. Public getters return cached data at once when
 * present; otherwise they start a coroutine on UnityRunner that issues an FB.API call, polls each
 * frame until a response or a 15-second timeout, parses the JSON and fills the cache before
 * invoking the caller's callback. LoadLocalUser fills LocalUser and NonAppFriends together, so
 * GetFriends and GetNonAppFriends share one fetch path. Gift sends report attempt, success and
 * failure to StatsManager.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;
using System;
using System.Linq;
using UnityEngine;

public class FacebookManager
{
    private static FacebookManager mInstance;

    private FacebookManager()
    {
    }
    #region Properties

    // the Graph API query to get all the information about the currently logged in user
    private static string mUserQuery = "/v2.0/me?fields=id,first_name,name,friends.limit(1500).fields(first_name,name,id,picture.width(128).height(128)),invitable_friends.limit(1500).fields(first_name,name,id,picture.width(128).height(128))";

    /// <summary>
    /// The current access token is appended at call time in LoadUserRequests, so each load uses
    /// whichever token FB holds when it starts.
    /// </summary>
    private static string mRequestAllQuery = "me/apprequests?access_token=";
    /// <summary>
    /// Shared by the loading coroutines; a response arriving after this period only writes captured
    /// locals that the finished coroutine no longer reads.
    /// </summary>
    private static TimeSpan TimeoutPeriod = TimeSpan.FromSeconds(15.0f);
    /// <summary>
    /// Null until LoadLocalUser parses a response; once set, GetFriends serves it from cache and
    /// never refetches.
    /// </summary>
    private FBUser LocalUser { get; set; }
    private List<FBUser> NonAppFriends { get; set; }
    /// <summary>
    /// Replaced wholesale on each load that returns text and edited in place by DeleteRequest.
    /// </summary>
    private List<FBRequest> Requests { get; set; }

    #endregion Properties

    #region Singleton

    public static FacebookManager Instance
    {
        get
        {
            if (mInstance == null)
                mInstance = new FacebookManager();
            return mInstance;
        }
    }

    #endregion Singleton

    #region Public interface

    /// <summary>
    /// An attempt event is logged before the dialog, then success or failure is decided by whether
    /// the result's Error is empty; onSuccess runs only on success. The logged amount is the
    /// recipient count, e.g. three ids in to give amount 3.
    /// </summary>
    public void SendGift(string openGraphId, string message, string[] to, string title = "",string data="", Action onSuccess = null)
    {
        StatsManager.Instance.LogEvent("FacebookGiftSendAttempt", new Dictionary<string, object>() {
            {"id", openGraphId},
            {"amount", to.Length}
        });
        FB.AppRequest(message, Facebook.OGActionType.Send, openGraphId, to, data, title, (FBResult r) =>
		{
			Debug.Log("Sent AppRequest");
			if (!string.IsNullOrEmpty(r.Text))
			{
				Debug.Log("Response: " + r.Text);
			}
            if (string.IsNullOrEmpty(r.Error))
            {
                StatsManager.Instance.LogEvent("FacebookGiftSent", new Dictionary<string, object>() {
                    {"id", openGraphId},
                    {"amount", to.Length}
                });
                
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
            else
            {

                StatsManager.Instance.LogEvent("FacebookGiftSendFailed", new Dictionary<string, object>() {
                    {"id", openGraphId},
                    {"amount", to.Length}
                });
            }
		});
    }

    public void GetRequests(Action<List<FBRequest>> callback, bool allowCache = true)
    {
        // With allowCache false the cache is bypassed; if that fetch fails or times out, Requests
        // keeps its previous value, so the callback can get stale data, or null when nothing was
        // ever loaded.
        if (Requests != null && allowCache)
        {
            if (callback != null)
            {
                callback(Requests);
            }
            return;
        }

        UnityRunner.Instance.StartCoroutine(LoadUserRequests(()=>{
            if (callback != null)
            {
                callback(Requests);
            }
        }));
    }
    public void DeleteRequest(string requestId)
    {
        if (string.IsNullOrEmpty(requestId) || Requests == null)
        {
            return;
        }
        
        // Matching is by exact Id against the cached list only; ids not in the cache are logged
        // and never sent to the API.
        var request = Requests.FirstOrDefault(r=>r.Id == requestId);
        if (request == null)
        {
            Debug.LogError("Request " + requestId + " does not exist");
            return;
        }
        
        // The cached entry is removed before the delete call, and with a null callback the cache
        // does not depend on the server's answer.
        Requests.Remove(request);

        FB.API(requestId, HttpMethod.DELETE, null);
    }
    public void DeleteRequest(string[] requestIds)
    {
        // Each id goes through the single-id overload, so empty, unknown or repeated ids are
        // skipped one by one without stopping the loop.
        foreach (var requestId in requestIds)
        {
            DeleteRequest (requestId);
        }
    }
    public void GetFriends(Action<List<FBUser>> callback)
    {
        if (LocalUser != null)
        {
            if (callback != null)
            {
                // This list holds both app friends and invitable friends, since FBUser.FromData
                // merges the two blocks.
                callback(LocalUser.Friends);
            }
            return;
        }

        UnityRunner.Instance.StartCoroutine(LoadLocalUser(()=>
        {
            if (callback != null)
            {
                // LocalUser stays null when the load failed, timed out or returned unparsable
                // JSON, so the caller gets null instead of a list.
                if (LocalUser == null)
                {
                    callback (null);
                }
                else
                {
                    callback(LocalUser.Friends);
                }
            }
        }
        ));
    }

    public void GetNonAppFriends(Action<List<FBUser>> callback)
    {
        // NonAppFriends is set together with LocalUser, so a successful GetFriends load also fills
        // this cache.
        if (NonAppFriends != null)
        {
            if (callback != null)
            {
                callback(NonAppFriends);
            }
            return;
        }

        UnityRunner.Instance.StartCoroutine(LoadLocalUser(()=>
            {
                if (callback != null)
                {
                    // After a failed load this passes null.
                    callback(NonAppFriends);
                }
            }
        ));
    }
    public void CheckPermission(string permission, Action<bool> callback)
    {
        // Errors fall through to callback(false), as does a permission that is missing or not
        // granted; callback(true) returns early so the callback runs once. Example: an entry with
        // status declined yields false.
        FB.API("/me/permissions", HttpMethod.GET, (FBResult fbResult) =>
        {
            if (!string.IsNullOrEmpty(fbResult.Error))
            {
                Debug.Log("Error Response:\n" + fbResult.Error);
            }
            else
            {
                Debug.Log("Get user's permissions was successful!");
                Debug.Log("Result: " + fbResult.Text);
                var dict = Json.Deserialize(fbResult.Text) as Dictionary<string, object>;
            
                // for each entry in the "data" property of the "permissions" result
                foreach (Dictionary<string, object> entry in (List<object>)dict["data"])
                {
                    if ((string)entry["permission"] == permission && (string)entry["status"] == "granted")
                    {
                        callback(true);
                        return;
                    }
                }
            }
            callback(false);
        });
    }

    #endregion Public interface
    #region Coroutines

    // generates a coroutine for loading all requests for the current user
    private IEnumerator LoadUserRequests(Action onComplete)
    {
        var waiting = true;
        string requestsJson = null;
        
        // start an FB api call for the user's requests
        FB.API(mRequestAllQuery + FB.AccessToken, HttpMethod.GET, (FBResult r) =>
        {
            if (string.IsNullOrEmpty(r.Error))
            {
                requestsJson = r.Text;
            }
            else
            {
                Debug.LogError(r.Error);
            }

            waiting = false;
        });

        // wait until we have a result or we've timed out
        var timeout = DateTime.UtcNow + TimeoutPeriod;
        // Polls once per frame; the loop ends when the callback clears waiting or when 15 seconds
        // pass, and on timeout requestsJson is still null.
        while (waiting && DateTime.UtcNow < timeout)
        {
            yield return null;
        }

        // Errors and timeouts both land here, leaving Requests untouched before signalling
        // completion.
        if (string.IsNullOrEmpty(requestsJson))
        {
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }
            

        Debug.Log("FB Requests:\n" + requestsJson);
        
        // Reset only after a non-empty response, so a reply that fails to parse leaves an empty
        // list rather than the old one.
        Requests = new List<FBRequest>();
        
        var requestRootData = Json.Deserialize(requestsJson) as Dictionary<string, object>;
        List<object> requestList = null;

        if (requestRootData != null && requestRootData.ContainsKey("data"))
        {
            requestList = requestRootData["data"] as List<object>;
        }

        if (requestList == null)
        {

            Debug.LogError("Failed to parse request data from FB");
        }
        else if (requestList.Count > 0)
        {
            for (var i = 0; i < requestList.Count; i++)
            {
                // Entries that are not dictionaries are skipped rather than added as empty
                // requests.
                var requestData = requestList[i] as Dictionary<string, object>;
                if (requestData == null)
                {
                    continue;
                }

                Requests.Add(FBRequest.FromData(requestData));
            }
        }
        
        if (onComplete != null)
        {
            onComplete();
        }
    }

    // generates a coroutine for loading a specific request
    private IEnumerator LoadRequest(string requestId, Action<FBRequest> onComplete)
    {
        var loading = true;
        
        FBResult result = null;

        FB.API(requestId, HttpMethod.GET, r =>
        {
            result = r;
            loading = false;
        });

        var timeout = DateTime.UtcNow + TimeoutPeriod;
        while (loading && DateTime.UtcNow < timeout)
        {
            yield return null;
        }
        
        // Null only when the timeout elapsed before the API callback ran.
        if (result == null)
        {
            Debug.LogError("Request timed out");
            if (onComplete != null)
            {
                onComplete(null);
            }
            yield break;
        }
        
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError(result.Error);
            if (onComplete != null)
            {
                onComplete(null);
            }
            yield break;
        }
        
        var requestData = Json.Deserialize(result.Text) as Dictionary<string, object>;
        
        var request = FBRequest.FromData(requestData);
        
        if (onComplete != null)
        {
            onComplete(request);
        }
    }
    
    // generates a coroutine for loading the current user's data from FB
    public IEnumerator LoadLocalUser(Action onComplete)
    {
        var waiting = true;
        string userJson = null;

        // start an FB api call for the user's info
        FB.API(mUserQuery, HttpMethod.GET, (FBResult r) =>
        {
            if (string.IsNullOrEmpty(r.Error))
            {
                userJson = r.Text;
            }
            else
            {
                Debug.LogError (r.Error);
            }

            waiting = false;
        });

        // wait until we have a result or we've timed out
        var timeout = DateTime.UtcNow + TimeoutPeriod;
        while (waiting && DateTime.UtcNow < timeout)
        {
            yield return null;
        }

        // A failed or timed-out call leaves userJson null, and both caches stay as they were.
        if (string.IsNullOrEmpty(userJson))
        {
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        Debug.Log("FB JSON\n" + userJson);
        
        var userData = Json.Deserialize(userJson) as Dictionary<string, object>;
        if (userData == null)
        {
            Debug.LogError("Failed to parse JSON from FB\n" + userJson);
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        LocalUser = FBUser.FromData(userData);

        // Parsed separately from LocalUser.Friends, so this holds only invitable friends while
        // Friends holds both kinds.
        if (userData.ContainsKey("invitable_friends"))
        {
            NonAppFriends = FBUser.ParseFriends(userData["invitable_friends"] as Dictionary<string, object>);
        }
        else
        {
            NonAppFriends = new List<FBUser>();
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    #endregion Coroutines

    public static string GenerateFBImageURL(string fbid)
    {
        // The id is concatenated unchanged into a Graph picture address asking for a 140 by 140
        // image.
        var imageUrl = "https://graph.facebook.com/" + fbid + "/picture?type=large&height=140&width=140";

        return imageUrl;
    }
}
