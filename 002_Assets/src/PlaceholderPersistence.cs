using System;
using Engine;

/// <summary>
/// Placeholder persistence that stores nothing and always loads a new user.
/// </summary>
public class PlaceholderPersistence : IPersistence
{
    public PlaceholderPersistence()
    {
        
    }

    /// <summary>
    /// Does not save anything; only reports completion.
    /// </summary>
    /// <param name="user">The user.</param>
    public void SaveUser(User user, Action onComplete)
    {
        UnityEngine.Debug.Log("Placeholder SaveUser called!");
        if (onComplete != null) { onComplete(); }
    }

    /// <summary>
    /// Loads a new, empty user
    /// </summary>
    public void LoadUser(Action<User> onComplete)
    {
        var user = new User();

        UnityEngine.Debug.Log("Placeholder LoadUser called!");
        onComplete(user);
        UnityEngine.Debug.Log("Placeholder LoadUser completed!");
    }
}
