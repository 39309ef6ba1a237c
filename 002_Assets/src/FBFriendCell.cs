/*
 * Displays one friend in a list: a name, a profile picture downloaded from the user's image URL,
 * and a checkbox that IsChecked reads. Downloads from all cells share one static set of in-flight
 * URLs, which caps concurrent requests at six. Extra coroutines wait frame by frame until a slot
 * frees.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FBFriendCell : MonoBehaviour
{
	private const int MaxLoadRequests = 6;
	/// <summary>
	/// Shared by every cell and keyed by URL. Two cells loading the same URL therefore take one
	/// slot, and the first to finish removes the entry.
	/// </summary>
	private static HashSet<string> PendingProfilePictures = new HashSet<string>();

    public tk2dSprite Image;
    public tk2dTextMesh Name;
    public tk2dUIToggleButton Checkbox;

    public FBUser User { get; set; }

    // Use this for initialization
    void Start()
    {
    }

    public bool IsChecked()
    {
        if (Checkbox == null)
        {
            return false;
        }

        return Checkbox.IsOn;
    }

    public void Populate(FBUser user)
    {
        if (Name != null)
        {
			if (!string.IsNullOrEmpty(user.Name))
			{
            	Name.text = user.Name;
			}
        }

        // The coroutine runs on UnityRunner.Instance, so its lifetime follows that object rather
        // than this cell.
        UnityRunner.Instance.StartCoroutine(LoadProfilePic(user.ImageUrl, (Texture2D t) =>
        {
            if (t == null)
            {
                Debug.LogError("Bad texture from profile pic");
                return;
            }
             
            Renderer renderer = Image.gameObject.GetComponent<Renderer>();
            renderer.material.mainTexture = t;

            // Resets the UVs to cover the whole texture. The mesh needs at least four vertices,
            // and writing sharedMesh affects every renderer that uses that mesh.
            MeshFilter newFilter = Image.gameObject.GetComponent<MeshFilter>();
            Vector2[] newUVs = newFilter.sharedMesh.uv;
            newUVs[0] = new Vector2(0, 0);
            newUVs[1] = new Vector2(1, 0);
            newUVs[2] = new Vector2(0, 1);
            newUVs[3] = new Vector2(1, 1);

            newFilter.sharedMesh.uv = newUVs;
        }));


        User = user;
    }

    private IEnumerator LoadProfilePic(string url, System.Action<Texture2D> callback)
    {
    	while (PendingProfilePictures.Count >= MaxLoadRequests) 
		{
			yield return null;
		}
		
		PendingProfilePictures.Add(url);
		
		// The finally block frees the slot even if the callback throws.
		try
		{
        using (WWW www = new WWW(url))
        {
            yield return www;

            if (callback != null)
            {
                // A failed request passes null, which Populate's callback logs and ignores.
                callback(string.IsNullOrEmpty(www.error) ? www.texture : null);
            }
        }
		
		}
		finally
		{
			PendingProfilePictures.Remove(url);
		}
    } 
}
