/*
 * Shared base for tournament cards that fills a profile sprite, either with a Facebook photo that
 * is downloaded once and cached by URL for all cards, or with a fake sprite chosen from the
 * player's name. Subclasses call SetupProfilePic. profilePicId records what is currently shown so
 * redundant updates are skipped, and requestedPicId lets a late download callback tell whether the
 * card has since moved on to another player.
 */
using UnityEngine;
using System;
using System.Collections;
using Engine;
using System.Collections.Generic;

public class TournamentCardBase : MonoBehaviour
{
    public tk2dSprite ProfilePic;
    /// <summary>
    /// Holds a Facebook id or a player name, whichever picture was last applied.
    /// </summary>
    string profilePicId;
    /// <summary>
    /// The latest Facebook id asked for, compared in the download callback to drop stale results.
    /// </summary>
    string requestedPicId;

    //cache downloaded profile pictures
    public static Dictionary<string, Texture2D> ProfilePictures = new Dictionary<string, Texture2D>();

    protected void SetupProfilePic(TournamentPlayer player)
    {
        requestedPicId = player.FacebookId;
        // Disabled cards and players without a Facebook id get the fake picture instead of a
        // download.
        if (this.isActiveAndEnabled && !string.IsNullOrEmpty(player.FacebookId))
        {
            if (profilePicId != player.FacebookId)
            {
                string pictureUrl = FacebookManager.GenerateFBImageURL(player.FacebookId);

                if (ProfilePictures.ContainsKey(pictureUrl))
                {
                    profilePicId = player.FacebookId;
                    SetupFBProfilePicture(ProfilePictures[pictureUrl]);
                }
                else
                {
                    // The download runs on UnityRunner rather than on this component, so the
                    // callback has to check that the card is still enabled and still wants this
                    // player.
                    UnityRunner.Instance.StartCoroutine(
                        LoadProfilePic(pictureUrl,
                        (texture2D) =>
                        {
                            //ignore this callback if this profile is disabled
                            if (!this.isActiveAndEnabled || requestedPicId != player.FacebookId) return;

                            // A failed download falls back to the name-based picture.
                            if (texture2D == null)
                            {
                                SetupFakePicture(player);
                            }
                            else
                            {
                                // Two cards can download the same URL at the same time; the first
                                // one to finish fills the cache.
                                if (!ProfilePictures.ContainsKey(pictureUrl))
                                {
                                    ProfilePictures[pictureUrl] = texture2D;
                                }

                                profilePicId = player.FacebookId;
                                SetupFBProfilePicture(texture2D);
                            }
                        }
                        )
                    );
                }
            }
        }
        else
        {
            SetupFakePicture(player);
        }
    }

    void SetupFBProfilePicture(Texture2D texture2D)
    {
        Renderer picRenderer = ProfilePic.gameObject.GetComponent<Renderer>();
        if (picRenderer != null && picRenderer.material != null)
        {
            picRenderer.material.mainTexture = texture2D;

            MeshFilter mf = ProfilePic.gameObject.GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null)
            {
                // Resets the quad's UVs to the full 0 to 1 range so the whole photo shows instead
                // of the sprite's atlas region; this expects four vertices.
                Vector2[] uv = mf.sharedMesh.uv;
                uv[0] = new Vector2(0, 0);
                uv[1] = new Vector2(1, 0);
                uv[2] = new Vector2(0, 1);
                uv[3] = new Vector2(1, 1);
                mf.sharedMesh.uv = uv;
            }
        }
    }

    void SetupFakePicture(TournamentPlayer player)
    {
        if (ProfilePic == null)
        {
            return;
        }

        //Only update the player image if it's required
        if (profilePicId != player.Name)
        {
            profilePicId = player.Name;
            if (player.Name == "You")
            {
                ProfilePic.SetSprite(PersistedLogicManager.Instance.FakeProfilePics.spriteCollection, "profilePicYou");
            }
            else
            {
                //oh dang. This will return the same result everytime the same name is passed in
                //this is perfect for AI competitors
                System.Random nameRandom = new System.Random(player.Name.GetHashCode());
                // Next(1, 69) yields 1 to 68, so the sprite is one of profilePic1 to profilePic68.
                ProfilePic.SetSprite(PersistedLogicManager.Instance.FakeProfilePics.spriteCollection, "profilePic" + nameRandom.Next(1, 69));
            }
        }
    }

    static IEnumerator LoadProfilePic(string url, Action<Texture2D> callback)
    {
        WWW www = new WWW(url);
        yield return www;
        if (callback != null)
        {
            // Passes the texture only when WWW reports no error, and null otherwise.
            callback(string.IsNullOrEmpty(www.error) ? www.texture : null);
        }
        www.Dispose();
    }
}
