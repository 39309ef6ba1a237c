/*
 * A ScriptableObject asset that serializes the CurrentGame string and the LobbyCardData sprite
 * collection.
 */
using UnityEngine;

public class GameManager : ScriptableObject
{
    #region GameManager fields

    [SerializeField]
    public string CurrentGame;

    [SerializeField]
    public tk2dSpriteCollectionData LobbyCardData;

    #endregion
}
