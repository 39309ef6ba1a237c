/*
 * Controls the lobby's high roller button and the move into the high roller slot. Start shows the
 * button only when the HighRoller experiment is on and the user's last bundle config has a high
 * roller entry, and colours it blue when that entry's unlock resource exists. A credits listener
 * adds unlock resources once the balance reaches each entry's CreditAmount. A click on an unlocked
 * button plays a transition, and three seconds later the lobby behaviour loads the first entry's
 * slot.
 */
using System.Linq;
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class HighRollerLobbyLogic : MonoBehaviour
{
    public tk2dUIItem HighRollerButton;
    public Transform TransitionParent;
    public GameObject MapContent;
    
    private UILogic UI { get; set; }
    private LobbyBaseBehaviour Lobby { get; set; }

    /// <summary>
    /// Set while a transition runs so repeat clicks cannot start a second one;
    /// EndHighRollerTransition clears it.
    /// </summary>
    private bool TransitioningToHighRoller;

    void Start()
    {
        UI = FindObjectOfType<UILogic>();
        Lobby = GetComponent<LobbyBaseBehaviour>();

        if (UserManager.Instance.GetExperiment("HighRoller") > 0)
        {
            var config = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();
            var enabled = (config != null);
            HighRollerButton.gameObject.SetActive(enabled);

            if (config != null)
            {
                if (UserManager.Instance.User.Resources.ContainsKey(config.GetUnlockKey()))
                {
                    HighRollerButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_blue");
                }
            }
        }
        else
        {
            HighRollerButton.gameObject.SetActive(false);
        }

        HighRollerButton.OnClick += HighRollerButton_OnClick;
        UserManager.Instance.User.OnCreditsChanged += User_OnCreditsChanged;
    }

    void OnDestroy()
    {
        HighRollerButton.OnClick -= HighRollerButton_OnClick;
        UserManager.Instance.User.OnCreditsChanged -= User_OnCreditsChanged;
    }

    void User_OnCreditsChanged(double oldValue, double newValue)
    {
        var user = UserManager.Instance.User;

        // Unlocking only goes one way: keys are added and never removed, so a balance that later
        // drops below CreditAmount keeps access. Example: with CreditAmount 1,000,000, credits
        // going from 950,000 to 1,020,000 add the key and turn the button blue.
        foreach (var hrConfig in user.LastBundleConfig.HighRollerConfigs)
        {
            var resKey = hrConfig.GetUnlockKey();

            //if we dont have a key for it
            if (!user.Resources.ContainsKey(resKey))
            {
                //if we now have the credits for it
                if (user.Credits >= hrConfig.CreditAmount)
                {
                    //turn that bad boy on
                    user.Resources.Add(resKey, new Resource { Name = resKey, Count = 1});
                    HighRollerButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_blue");
                }
            }
        }
    }

    void HighRollerButton_OnClick()
    {
        var hrConfig = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();
            
        if (hrConfig == null)
            throw new System.NotImplementedException("Missing High Roller config in Bundles.bytes in HighRoller Tab");

        if (UserManager.Instance.User.Resources.ContainsKey(hrConfig.GetUnlockKey()))
        {
            BeginHighRollerTransition();
        }
        else
        {
            // A locked click shows the requirement text with the needed amount formatted by
            // Util.CreditFormat.
            var unlockMessage = string.Format(GameStrings.HighRollerRequirementText, Util.CreditFormat(hrConfig.CreditAmount, false, false));
            UI.ShowGenericTextDialog(unlockMessage);
        }
    }

    void BeginHighRollerTransition()
    {
        if (TransitioningToHighRoller)
        {
            return;
        }
        
        TransitioningToHighRoller = true;
        StatsManager.Instance.LogEvent("HighRollerEnterClick", new System.Collections.Generic.Dictionary<string, object>{ { "whichLobby", UserManager.Instance.User.CurrentLobby } });

        var highRollerTransitionPrefab = Resources.Load("HighRollerTransition") as GameObject;
        var highRollerTransition = (GameObject)Instantiate(highRollerTransitionPrefab);

        highRollerTransition.transform.parent = TransitionParent;

        var cameraTransition = highRollerTransition.GetComponent<CameraTransitionType>();
        
        //flyup is a special case since there is no camera anim
        if (cameraTransition != null && cameraTransition.TransitionType == "FlyUp" && MapContent != null)
        {
            // The map slides 1500 units down over 4 s, while the slot load is invoked after 3 s,
            // so the scene change starts before the slide ends.
            var position = MapContent.transform.localPosition;
            position.y -= 1500;
            HOTween.To(MapContent.transform, 4.0f, new TweenParms().Prop("localPosition", position));
        }

        // Invoke finds the method by name, so EndHighRollerTransition must keep that name.
        Invoke("EndHighRollerTransition", 3f);
    }

    void EndHighRollerTransition()
    {
        TransitioningToHighRoller = false;
        var hrConfig = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();
        // Loads the first high roller entry, the same entry the click checked for its unlock key.
        Lobby.TransitionToSlot(hrConfig.Id, "Local", null);
    }
}
