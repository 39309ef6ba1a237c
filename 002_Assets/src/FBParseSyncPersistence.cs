using System;
using System.Linq;
using Engine;
using Serialization;

/// <summary>
/// This persistence layer is for early adopters that have uncapped Exp because of the FourInFive bug.
/// </summary>
public class FBParseSyncPersistence : ParsePersistence
{
    public User FacebookUser;

    public FBParseSyncPersistence() : base()
    {
    }

    /// <summary>
    /// Saves the user to Parse
    /// </summary>
    /// <param name="user">The user.</param>
    public override void SaveUser(User user, Action onComplete)
    {
        if (user == null || FacebookUser == null)
        {
            if (onComplete != null) { onComplete(); }
            return;
        }

        if (user.Exp < FacebookUser.Exp)
        {
            if (onComplete != null) { onComplete(); }
            return;
        }

        FacebookUser.Exp = user.Exp;

        var fbJson = UnitySerializer.JSONSerialize(FacebookUser.ToSerializableCopy(), true);
        if (string.IsNullOrEmpty(fbJson))
        {
            throw new Exception("Failed to serialize user into JSON");
        }

        ParseUser["json"] = fbJson;
        ParseUser.SaveAsync().ContinueWith(t => {
            if (t.IsFaulted || t.IsCanceled)
            {
                UnityEngine.Debug.LogError("Failed to save user EXP to Parse: " + t.Exception);
            }
            else
            {
                UnityEngine.Debug.Log("Saved user EXP to Parse");
            }
            if (onComplete != null) { onComplete(); }
        });
    }

    /// <summary>
    /// Loads the user from Facebook and updates XP/Level if need be
    /// </summary>
    public override void LoadUser(Action<User> onComplete)
    {
        base.LoadUser(u => {
            FacebookUser = u;
            if (FacebookUser == null || UserManager.Instance.User == null)
            {
                if (onComplete != null) { onComplete(null); }
                return;
            }
            else
            {
                if (FacebookUser.Exp > UserManager.Instance.User.Exp)
                {
                    UserManager.Instance.User.Exp = FacebookUser.Exp;
                    UserManager.Instance.User.CheckLevelUp(true);
                }
                
                if (onComplete != null) { onComplete(u); }
            }
        });
    }

    /// <summary>
    /// Converts a ParsePersitence object into a FBParseSyncPersistence object.
    /// </summary>
    /// <returns>FBParseSyncPersistence, from the given ParsePersistence and FacebookUser</returns>
    /// <param name="persistence">ParsePersistence object</param>
    /// <param name="facebookUser">User loaded from Facebook</param>
    public static FBParseSyncPersistence FromParsePersistence(ParsePersistence persistence, User facebookUser)
    {
        return new FBParseSyncPersistence()
        {
            ParseUser = persistence.ParseUser,
            FacebookUser = facebookUser
        };
    }
}
