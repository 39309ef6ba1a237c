/*
 * Editor-mode component whose register and unregister hooks do nothing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dEditorSpriteDataUnloader : MonoBehaviour
{
    public static void Register(tk2dSpriteCollectionData data)
    {
    }
    public static void Unregister(tk2dSpriteCollectionData data)
    {
    }
}
