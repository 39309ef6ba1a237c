using System;
using Engine;
using Serialization;
using BelveTec;
using UnityEngine;

/// <summary>
/// Used to persist user data in the cloud via BelveTec
/// </summary>
public class BelveTecPersistence : IPersistence
{
    private static string JsonKey = "json";

	/// <summary>
	/// Used to stop concurrent saves
	/// </summary>
	private static bool isSaving = false;

	public RPUser RPUser {
        get;
        protected set;
    }

    /// <summary>
    /// Saves the user to BelveTec
    /// </summary>
    /// <param name="user">The user.</param>
    public virtual void SaveUser(User user, Action onComplete)
    {
        if(RPUser == null)
        {
            Debug.LogError("Unable to save user to (rocket)parse because the user is not yet logged into FB / loaded from Parse");
            if(onComplete != null) { onComplete(); }
            return;
        }

		if (isSaving)
		{
			Debug.LogWarning("Already in-progress on a save; ignoring this one.");
			if(onComplete != null) { onComplete(); }
			return;
		}
        
        var json = UnitySerializer.JSONSerialize(user.ToSerializableCopy(), true);
        if(string.IsNullOrEmpty(json))
        {
            throw new Exception("Failed to serialize user into JSON");
        }

        RPUser[JsonKey] = json;
		
		// We need to use a coroutine to save asynchronously. The reason we use a coroutine (instead of a thread) is
		// b/c 1) this game runs a single-threaded main loop, 2) we can't do Unity-specific operations on a differnet thread, and
		// 3) we need to run the onComplete action on the main thread.
		isSaving = true;
		UnityRunner.Instance.StartCoroutine(RPUser.Save(() => {
			isSaving = false;
			UserManager.Instance.AddDelayedAction(() => {
				if(onComplete != null) { onComplete(); }
			});
		}));


    }

    /// <summary>
    /// Loads the user from BelveTec
    /// </summary>
    public virtual void LoadUser(Action<User> onComplete)
    {
        if(!FB.IsLoggedIn)
        {
            Debug.LogError("Not logged into Facebook");
            onComplete(null);
            return;
        }

		// RPUser.Login takes the params and fills a request object (with code for parsing results)
		// We use the request object to determine if login was successful, then we can grab relevant data
		// from the request and pass it to the onComplete action
		UnityRunner.Instance.StartCoroutine(RPUser.LoginViaFacebook(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt, (req, parseUser) => {
			if(!string.IsNullOrEmpty(req.Error) || parseUser == null)
			{
				Debug.LogError("BelveTec Login task failed: " + req.Error);
				UserManager.Instance.AddDelayedAction(() => onComplete(null));
				return;
			}

			UserManager.Instance.AddDelayedAction(() => {
				// Get the cloud user
				RPUser = parseUser;

				// Make sure the requested JSON data is there, otherwise return null
				// (This is how we determine if it's an existing player or new player, if it's new we'll get null back.)
				if(!parseUser.ContainsKey(JsonKey))
				{
					onComplete(null);
					return;
				}
				
				Debug.Log("Got a user back from (rocket)parse");

                // Deserialize the JSON and return the user
                var userJson = parseUser[JsonKey] as string;
				var user = UnitySerializer.JSONDeserialize<User>(userJson);
				onComplete(user);
			});
		}));
    }
}
