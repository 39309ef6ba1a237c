/*
 * Reloads the textures of the listed sprites when it starts, and unloads their collections'
 * textures and platform data when destroyed, skipping empty entries.
 */
using UnityEngine;


public class TextureLoadManager : MonoBehaviour {
	public tk2dSprite[] ManagedSprites;
	
	// Use this for initialization
	void Start () {
        foreach(tk2dSprite sprite in ManagedSprites)
        {
            if (sprite != null)
            {
                sprite.ReloadTextures();
            }
        }
	}
    void OnDestroy()
    {
        foreach(tk2dSprite sprite in ManagedSprites)
        {
            if (sprite != null)
            {
                sprite.Collection.UnloadTextures();
                sprite.Collection.ResetPlatformData();
            }
        }
    }
}
