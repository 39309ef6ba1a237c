/*
 * Saves and loads a User, reporting through completion callbacks.
 */
using System;
using Engine;

public interface IPersistence
{
    void SaveUser(User user, Action onComplete);
    void LoadUser(Action<User> onComplete);
}
