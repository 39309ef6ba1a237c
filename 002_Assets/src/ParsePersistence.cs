/*
 * Stores the user in the cloud as one JSON string under the "json" field of a Parse user signed in
 * through Facebook. LoadUser logs in and keeps the resulting Parse user in ParseUser, which
 * SaveUser needs, so a save before a successful login only reports completion. Results of Parse
 * tasks reach the callbacks through UserManager.AddDelayedAction rather than directly from the
 * task continuation. Load reports null when Facebook is not logged in, when login fails or is
 * cancelled, and when the account has no stored JSON yet.
 */
using System;
using Engine;
using Serialization;
using Parse;

/// <summary>
/// Used to persist user data in the cloud via parse
/// </summary>
public class ParsePersistence : IPersistence
{
    /// <summary>
    /// Field name shared by save and load; the two must agree for a saved user to be found again.
    /// </summary>
    private static string JsonKey = "json";

    /// <summary>
    /// Gets the parse user.
    /// </summary>
    /// <value>The parse user.</value>
    public ParseUser ParseUser { get; protected set; }

    public ParsePersistence()
    {
    }

    /// <summary>
    /// Saves the user to Parse
    /// </summary>
    /// <param name="user">The user.</param>
    public virtual void SaveUser(User user, Action onComplete)
    {
        if (ParseUser == null)
        {
            UnityEngine.Debug.LogError("Unable to save user to parse because the user is not logged into FB");
            if (onComplete != null) { onComplete(); }
            return;
        }
        
        var json = UnitySerializer.JSONSerialize(user.ToSerializableCopy(), true);
        if (string.IsNullOrEmpty(json))
        {
            // Thrown synchronously before any save starts, so onComplete is not called.
            throw new Exception("Failed to serialize user into JSON");
        }

        ParseUser[JsonKey] = json;
        
        // Failure is only logged; onComplete is queued in either case, so the caller cannot tell
        // success from failure.
        ParseUser.SaveAsync().ContinueWith(t => {
            if (t.IsFaulted || t.IsCanceled)
            {
                UnityEngine.Debug.LogError("Parse Save Async task failed or was cancelled");
            }
            UserManager.Instance.AddDelayedAction(() => {
                if (onComplete != null) { onComplete(); }
            });
        });
    }

    /// <summary>
    /// Loads the user from Parse
    /// </summary>
    public virtual void LoadUser(Action<User> onComplete)
    {
        if (!FB.IsLoggedIn)
        {
            UnityEngine.Debug.LogError("Not logged into Facebook");
            // Called synchronously here, while every other load outcome arrives later through the
            // delayed-action queue.
            onComplete(null);
            return;
        }

        // All the following async logic needs to be run on the main thread due 
        // to MonoBehaviour restrictions
        ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt).ContinueWith(u => {
            if (u.IsFaulted)
            {
                UnityEngine.Debug.Log("Parse Login task IsFaulted");
                using (var e = u.Exception.InnerExceptions.GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        var ex = e.Current;
                        UnityEngine.Debug.LogError("Parse Login Async Exception: " + ex.Message);
                        UnityEngine.Debug.LogError(ex.StackTrace);
                    }
                }
                UserManager.Instance.AddDelayedAction(() => onComplete(null));
            }
            else if (u.IsCanceled)
            {
                UnityEngine.Debug.Log("Parse Login Aysnc task was cancelled");
                UserManager.Instance.AddDelayedAction(() => onComplete(null));
            }
            else
            {
                var taskResult = u;
                UserManager.Instance.AddDelayedAction(() => {
                    ParseUser = taskResult.Result;
                    // ParseUser is kept even when no JSON exists, so a new player can still be
                    // saved afterwards. The null result is how a new player is told apart from a
                    // returning one.
                    if (!ParseUser.ContainsKey(JsonKey))
                    {
                        onComplete(null);
                        return;
                    }
                    
                    UnityEngine.Debug.Log("Got a user back from parse");

                    var userJson = ParseUser.Get<string>(JsonKey);
                    var user = UnitySerializer.JSONDeserialize<User>(userJson);
                    onComplete(user);
                });
            }
        });
    }
}
