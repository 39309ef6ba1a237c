/*
 * Configures a lobby card for one slot machine and raises a click event that carries the machine
 * name and load type. On Start it looks up the machine's bundle in the user's last bundle config
 * for the current "Bundles" experiment. If the player's level reaches the bundle level, the Play
 * button is wired to the click handler and turns blue. Otherwise it is grayed out, shows the
 * required level, and is never wired. Progressive cards refresh their three jackpot labels every
 * physics step from the user's live jackpot values.
 */
using System;
using Engine;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Payload of MapCard.OnPlayClicked; both fields are filled from the card at the moment of the
/// click.
/// </summary>
public class MachineClickedEvent : EventArgs
{
    public string MachineName;
    public string LoadType;    
}

public class MapCard : DownloadableLobbyCard
{
    public string LoadType;

    public tk2dUIItem PlayButton;
    public tk2dSlicedSprite PlayButtonSprite;
    public GameObject LockedTextObject;            
    public GameObject PlayTextObject;
    
    public tk2dSprite Background;
    public tk2dTextMesh DescriptionText;
    public tk2dSprite HeaderSprite;
    public tk2dTextMesh LockedLevel;

    public GameObject ProgressiveBackground;
    public tk2dTextMesh GrandJackpotText;
    public tk2dTextMesh MajorJackpotText;
    public tk2dTextMesh MiniJackpotText;
    public bool IsProgressive = false;
    
    public ActiveOnLevelScript ButtonLevelVFX;

    public event EventHandler<MachineClickedEvent> OnPlayClicked;
    
    public void Start()
    {
        DownloadProgressBar.gameObject.SetActive(false);
        
        // A null bundle means the machine has no entry for this experiment; the card then gets the
        // fallback sprite and the Play button is never wired.
        BundleDescription Bundle = UserManager.Instance.User.LastBundleConfig.GetBundle(MachineName, UserManager.Instance.GetExperiment("Bundles"));
        if(Bundle != null)
        {
            if(ButtonLevelVFX != null)
            {
                ButtonLevelVFX.Level = Bundle.Level;
            }
            
            // Equal levels unlock: a bundle level of 10 with a player level of 10 takes this
            // branch.
            if(Bundle.Level <= UserManager.Instance.User.Level.LevelNum)
            {
                PlayButton.OnClick += PlayButton_OnClick;
                LockedLevel.gameObject.SetActive(false);
            
                if(LockedTextObject != null && LockedTextObject.gameObject != null)
                {
                    LockedTextObject.SetActive(false);
                }
            
                PlayButtonSprite.SetSprite("ui_button_chrome_blue");
            }
            
            else
            {
                Debug.Log("LEVEL: " + Bundle.Level);
                if(PlayButtonSprite.GetComponent<tk2dSpriteAnimator>() != null)
                {
                    GameObject.Destroy(PlayButtonSprite.GetComponent<tk2dSpriteAnimator>());
                }
            
                PlayButtonSprite.SetSprite("ui_button_chrome_gray");
                if(LockedTextObject != null) LockedTextObject.SetActive(true);
                PlayTextObject.SetActive(false);
                LockedLevel.gameObject.SetActive(true);
                
                if(LockedTextObject != null && LockedTextObject.gameObject != null)
                {
                    LockedLevel.text = Bundle.Level.ToString();
                    LockedLevel.Commit();
                }
            }
            
            // A description that starts with "#" is read as a header offset and is hidden rather
            // than shown: "#" alone shifts the header by -60 on y, and "#25" parses to 25 and
            // shifts it by +25; a non-numeric suffix makes Int32.Parse throw.
            if(HeaderSprite != null && DescriptionText != null && PlayButton != null && DescriptionText.text.StartsWith ("#"))
            {
                int offset = -60;
                if(DescriptionText.text.Length > 1)
                {
                    offset = Int32.Parse(DescriptionText.text.Substring(1));
                }

                HeaderSprite.transform.Translate(new Vector3(0, offset, 0));
                DescriptionText.gameObject.SetActive(false);
            }
        }
        
        else
        {
            PlayButtonSprite.SetSprite("lobby_100");
        }

        // Labels are cleared so nothing shows before the first FixedUpdate; only cards with
        // IsProgressive set refill them.
        if(GrandJackpotText != null && MajorJackpotText != null && MiniJackpotText != null)
        {            
            GrandJackpotText.text = String.Empty;
            MajorJackpotText.text = String.Empty;
            MiniJackpotText.text = String.Empty;
        }

    }

    private void PlayButton_OnClick()
    {
        if(OnPlayClicked != null)
        {
            OnPlayClicked(this, new MachineClickedEvent(){MachineName = MachineName, LoadType = this.LoadType});   
        }
    }

    /// <summary>
    /// Runs every physics step so the labels follow the jackpot values as they grow; "{0:n0}"
    /// renders 1234567 as 1,234,567 under a culture that groups with commas.
    /// </summary>
    private void FixedUpdate()
    {
        if(IsProgressive)
        {
            User user = UserManager.Instance.User;
            MiniJackpotText.text = String.Format("{0:n0}", user.GetJackpot(MachineName, "MiniJackpot"));
            MajorJackpotText.text = String.Format("{0:n0}", user.GetJackpot(MachineName, "MajorJackpot"));
            GrandJackpotText.text = String.Format("{0:n0}", user.GetJackpot(MachineName, "GrandJackpot"));
        }
    }

    /// <summary>
    /// Launching from outside takes the same path as a click, so nothing happens when no listener
    /// is attached to OnPlayClicked.
    /// </summary>
    public override void LaunchMachine()
    {
        PlayButton_OnClick();
    }
}
