/*
 * Drives the lobby's Facebook buttons. Start runs a one-time persistence sync for Facebook users,
 * shows the gift badge or a login nudge, and sets which buttons show based on the login state, the
 * FBLoginBonus resource and the FacebookLogin experiment. The gift button opens the inbox, the
 * send-gifts dialog or a login prompt. Once the login prompt leads to a logged-in state, it starts
 * TryGrantFacebookBonus. That coroutine loads the remote user, reconciles experience between the
 * remote and local users, grants a one-time credit bonus, plays the reward effects and then
 * registers a sync persistence built from the loaded remote user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Facebook;
using UnityEngine;

[Serializable]
public class FacebookLobbyLogic : MonoBehaviour
{
    public tk2dUIItem GiftButton;
    public tk2dUIItem FacebookButton;
    public UIBadge GiftBadge;
    public DooberEmitter CoinEmitter;
    public FlyupText FlyupTextPrefab;
    /// <summary>
    /// The fallback signup reward, used only when GetConfig returns no FacebookConfig.
    /// </summary>
    private double CreditGrant = 2500;

    /// <summary>
    /// Static, so it lasts across lobby reloads: Start tries the sync at most once per run, and a
    /// finished bonus grant also sets it.
    /// </summary>
    private static bool TriedFBSync = false;

    private UILogic UI { get; set; }

    void Start()
    {
        UI = FindObjectOfType<UILogic>();

        if (UserManager.Instance.User.IsFBUser && !TriedFBSync)
        {
            TriedFBSync = true;
            if (FB.IsInitialized)
            {
                StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
            }
            else
            {
                // If the SDK is not ready yet, the sync waits for the initialization event. An
                // exception while starting it is only logged.
                UserManager.Instance.OnFBInitialized += () =>
                {
                    try
                    {
                        StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
                    }
                    catch (Exception e)
                    {
                        Debug.Log("FB didnt initialize while user was in the lobby");
                    }
                };
            }
        }

        GiftBadge.Hide();
        if (FB.IsLoggedIn)
        {
            FacebookManager.Instance.GetRequests(requests =>
            {
                if (requests != null)
                {
                    GiftBadge.Show(requests.Count);
                }
            }, false);
        }
        else
        {
            TryShowFBLogin();
        }

        // if we have fb and it hasnt been synced - turn back on the fb button
        if (FB.IsInitialized &&  // facebook is initialized 
            !UserManager.Instance.User.Resources.ContainsKey("FBLoginBonus") &&  // they are not already an fb user
            UserManager.Instance.GetExperiment("FacebookLogin") > 0)  // the fb login feature is turned on
        {
            FacebookButton.gameObject.SetActive(true);
        }
        else
        {
            FacebookButton.gameObject.SetActive(false);
        }

        // With the experiment off, the gift button is hidden too, whatever the login state.
        if (UserManager.Instance.GetExperiment("FacebookLogin") == 0)
        {
            GiftButton.gameObject.SetActive(false);
        }

        FacebookButton.OnClick += FacebookButton_OnClick;
        GiftButton.OnClick += GiftButton_OnClick;
    }

    public void Update()
    {
    }

    public void TryShowFBLogin()
    {
        var user = UserManager.Instance.User;

        if (user.IsFBUser || FB.IsLoggedIn)
        {
            return;
        }
        
        if (UserManager.Instance.GetExperiment("FacebookLogin") == 0)
        {
            return;
        }

        if (SaleManager.Instance.ActiveSale != null)
        {
            return;
        }

        // FBLoginPrompt counts login nudges. At 0 this visit only records the resource, at 1 the
        // login dialog opens, and at 2 or more nothing happens. Facebook users, logged-in players,
        // an off experiment or an active sale return earlier and leave the count alone.
        var numFBPrompts = (int)user.GetResource("FBLoginPrompt").Count;

        if (numFBPrompts >= 2)
        {
            return;
        }

        if (numFBPrompts == 1)
        {
            ShowFacebookLoginDialog();
        }

        user.UpdateResource(new Resource { Name = "FBLoginPrompt", Count = 1 });
    }

    void GiftButton_OnClick()
    {
        if (FB.IsLoggedIn)
        {
            FacebookManager.Instance.GetRequests(requests =>
            {
                // A null or empty request list opens friend picking for sending gifts; any pending
                // requests open the inbox instead.
                if (requests == null || requests.Count == 0)
                {
                    ShowSendGifts();
                }
                else
                {
                    ShowGiftInbox(requests);
                }
            }, true);
        }
        else
        {
            // ShowFacebookLoginDialog is passed as the dialog's action, so this message leads on
            // to the login prompt.
            var generic = ShowGenericDialog(string.Empty, "You need to be logged into Facebook to send and receive gifts.", ShowFacebookLoginDialog);
        }
    }

    void ShowGiftInbox(List<FBRequest> requests)
    {
        FacebookManager.Instance.GetFriends(friends =>
        {
            var giftInbox = UI.DialogManager.CreateDialog<FBGiftInbox>("GiftInbox");
            giftInbox.gameObject.transform.localPosition = new Vector3(0, 0, -200);
            giftInbox.Populate(requests, friends, ShowSendGifts, OnGiftOpened);
            UI.DialogManager.Queue(giftInbox);
        });
    }

    void OnGiftOpened(FBRequest request, int remaining)
    {
        // remaining, the count the inbox reports back, becomes the new badge number.
        if (GiftBadge != null)
        {
            GiftBadge.Show(remaining);
        }
    }

    void ShowSendGifts()
    {
        FacebookManager.Instance.GetFriends(friends =>
        {
            var mfsDlg = UI.DialogManager.CreateDialog<MFSDialog>("MFSDialog");
            mfsDlg.Populate(friends);
            UI.DialogManager.Queue(mfsDlg);
        });
    }

    void FacebookButton_OnClick()
    {
        StatsManager.Instance.LogEvent("FacebookAttemptAuth", new Dictionary<string, object>());
        ShowFacebookLoginDialog();
    }

    private void ShowFacebookLoginDialog()
    {
        var fbPrompt = UI.DialogManager.CreateDialog<FBLoginPrompt>("FacebooLoginPrompt");
        fbPrompt.Init();
        UI.DialogManager.Queue(fbPrompt);
        // Both branches end the same way on success: hide the Facebook button and start the bonus
        // coroutine.
        fbPrompt.OnLoginFacebook += () =>
        {
            if (FB.IsLoggedIn)
            {
                StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>());
                FacebookButton.gameObject.SetActive(false);
                StartCoroutine(TryGrantFacebookBonus());
            }
            else
            {
                // Asks for the user_friends permission. A login that does not end logged in only
                // logs an event and leaves the Facebook button showing.
                FB.Login(
                    "user_friends",
                    new FacebookDelegate(r =>
                    {
                        if (FB.IsLoggedIn)
                        {
                            StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>());
                            FacebookButton.gameObject.SetActive(false);
                            StartCoroutine(TryGrantFacebookBonus());
                        }
                        else
                        {
                            StatsManager.Instance.LogEvent("FacebookAuthFailed", new Dictionary<string, object>());
                        }
                    }));
            }
        };
    }

    IEnumerator TryGrantFacebookBonus()
    {
        var waiting = true;
        var waitForSave = false;
        User facebookUser = null;
        var localUser = UserManager.Instance.User;
        var parse = new ParsePersistence();
        parse.LoadUser(user =>
        {
            facebookUser = user;
            waiting = false;
        });

        var tries = 0;
        // Polls the async load every 0.5 s for at most 20 tries, giving it about 10 seconds.
        while (waiting && tries < 20)
        {
            yield return new WaitForSeconds(0.5f);
            tries++;
        }

        // A timeout or a missing ParseUser ends the coroutine before any experience change or
        // credit grant.
        if (waiting || parse.ParseUser == null)
        {
            StatsManager.Instance.LogEvent("ParseLoadUserTimeout", new Dictionary<string, object>());
            ShowGenericDialog(string.Empty, "There was an error synchronizing your progress. Please check your connection or try again later.");
            yield break;
        }

        var forceSave = false;

        // With no stored user, a new remote record is built from the starting credits, set up as
        // new and marked to be saved.
        if (facebookUser == null)
        {
            StatsManager.Instance.LogEvent("ParseNewUser", new Dictionary<string, object>());
            facebookUser = new User { Credits = PlatformConstants.StartingCredits };
            facebookUser.EnsureSetup();
            //since WE GENERATED THIS USER, IF WE DONT SET THIS, THEY WIL NEVER EAVER BE FIRST TIME!
            facebookUser.SetupNewUser();
            forceSave = true;
        }
        else
        {
            StatsManager.Instance.LogEvent("ParseExistingUser", new Dictionary<string, object>());
        }

        // The higher experience wins. Example: local 500 and remote 300 copy 500 to the remote
        // user and save it, with waitForSave set until the save callback runs. Local 300 and
        // remote 500 raise the local user to 500, which the Save below stores.
        if (facebookUser.Exp < localUser.Exp || forceSave)
        {
            facebookUser.Exp = localUser.Exp;
            facebookUser.CheckLevelUp(true);
            waitForSave = true;
            StatsManager.Instance.LogEvent("FBSyncTryUpdateFBExp", new Dictionary<string, object>());
            ((ParsePersistence)parse).SaveUser(facebookUser, () =>
            {
                StatsManager.Instance.LogEvent("FBSyncSavedFBExp", new Dictionary<string, object>());
                waitForSave = false;
            });
        }
        else if (localUser.Exp < facebookUser.Exp)
        {
            localUser.Exp = facebookUser.Exp;
            localUser.CheckLevelUp(true);
            StatsManager.Instance.LogEvent("FBSyncSavedMobileExp", new Dictionary<string, object>());
        }
        else
        {
            waitForSave = false;
            StatsManager.Instance.LogEvent("FBSyncNotNeeded", new Dictionary<string, object>());
        }

        var rewardCredits = CreditGrant;
        var fbConfig = PlatformConstants.GetConfig<FacebookConfig>();
        if (fbConfig != null)
        {
            rewardCredits = fbConfig.CreditGrantOnSignup;
        }
        // The FBLoginBonus resource limits the credit grant to once per local user, even if the
        // login flow runs again.
        if (!localUser.Resources.ContainsKey("FBLoginBonus"))
        {
            localUser.Resources.Add("FBLoginBonus", new Resource { Name = "FBLoginBonus", Count = 1 });
            localUser.Credits += rewardCredits;
        }
        localUser.IsFBUser = true;
        UserManager.Instance.Save(true);
        
        StatsManager.Instance.LogEvent("FBSyncCreditsGranted", new Dictionary<string, object>());

        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
        float durationSeconds = 3.0f;
        if (CoinEmitter != null)
        {
            CoinEmitter.Emit(60, durationSeconds, Rect.MinMaxRect(-150, 100, -50, 40));
        }

        if (FlyupTextPrefab != null)
        {
            var flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
            flyup.Fire("+" + rewardCredits + " Credits", new UnityEngine.Vector3(240f, -164.8704f, 412f));
        }

        // Waits out the coin animation, then yields frame by frame until a pending remote save
        // reports back, so the success dialog and sync persistence follow the finished save.
        yield return new WaitForSeconds(durationSeconds);

        while (waitForSave)
        {
            //spin baby spin
            yield return null;
        }

        ShowGenericDialog(string.Empty, "You've successfully connected! Enjoy your free credits! You can now exchange gifts and play on anything!");
        // The persistence is built from the same ParsePersistence and remote user loaded above.
        UserManager.Instance.AddPersistence(FBParseSyncPersistence.FromParsePersistence(parse, facebookUser));
        TriedFBSync = true;
    }

    /// <summary>
    /// Wraps UILogic.ShowGenericDialog with its last argument fixed to false and returns the
    /// dialog.
    /// </summary>
    private GenericDialog ShowGenericDialog(string title, string message, Action action = null)
    {
        var ui = UI.ShowGenericDialog(title, message, action, false);
        return ui;
    }
}
