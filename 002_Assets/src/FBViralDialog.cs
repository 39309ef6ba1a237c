/*
 * Earn-credits dialog that offers rewards for logging into Facebook, liking and inviting friends.
 * Init fills the reward labels from the user's LastBundleConfig, where the FBInvite experiment
 * value 2 selects install bounties and any other value selects invite bounties. It then asks
 * UserManager for the like status and logs a view event. UpdateBlocks picks a state for each
 * button from the login status, the LikeRewardGranted resource and the invite targets, and passes
 * it to SetButtonToState. Each reward method spawns flyup text at its button, plays the credits
 * sound and raises OnCreditGrant; Close hides Content and raises OnClose.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class FBViralDialog : DialogView {

	public tk2dUIItem LogInButton;
	public tk2dUIItem LikeButton;
	public tk2dUIItem InviteButton;
	public tk2dUIItem CloseButton;
	public tk2dClippedSprite InviteProgress;

	public tk2dTextMesh FriendRewardAmount;
	public tk2dTextMesh FriendIndividualAmount;
	public tk2dTextMesh LogInRewardAmount;
	public tk2dTextMesh LikeRewardAmount;

	public GameObject Content;
	public FlyupText FlyupTextPrefab;

	/// <summary>
	/// This is refreshed by Instance_OnFBFriendsUpdated; InviteCallback reads its Count right after
	/// a refresh.
	/// </summary>
	List<Engine.FBFriend> InviteTargets;

	public event Action OnClose;
	public event Action OnCreditGrant;

	void Start() {
		CloseButton.OnClick += CloseButton_OnClick;
	}

	void CloseButton_OnClick() {
		Close();
	}

	void InviteChain () {
		InviteButton.enabled = false;
		if (UserManager.Instance.GetExperiment("FBInvite")==1) {
		}else if(UserManager.Instance.GetExperiment("FBInvite")==2){
		}

	}
	
	public void InviteCallback(int count, double reward) {
		// This re-enables the button that InviteChain disabled, and it refreshes the targets so
		// the chain check below sees the current list.
		InviteButton.enabled = true;
		Instance_OnFBFriendsUpdated();

		if (count > 0) {
			UserManager.Instance.SetQuestResource("Invites_Sent", count, true);
		}

		// Chaining continues only when this round sent something and friends remain to invite.
		if (count > 0 && InviteTargets.Count > 0) {
			InviteChain();
		}

		ShowInviteReward(reward);
	}

	void GrantLoginReward() {
		double reward = UserManager.Instance.GrantLoginReward();
		// A reward of zero or less shows nothing and raises no event.
		if (reward > 0) {
			FlyupText objToSpawn = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
			objToSpawn.SmallMode = true;
			// The text starts at the button's position, shifted one unit on z.
			objToSpawn.Fire("+" + reward + " Credits", LogInButton.transform.position + new Vector3(0, 0, -1));
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

			if (OnCreditGrant != null) {
				OnCreditGrant();
			}
		}
	}

	void ShowLikeReward(double amount) {
		if (amount > 0) {
			FlyupText objToSpawn = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
			objToSpawn.SmallMode = true;
			objToSpawn.Fire("+" + amount + " Credits", LikeButton.transform.position + new Vector3(0, 0, -1));
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

			if (OnCreditGrant != null) {
				OnCreditGrant();
			}
		}
	}

	void ShowInviteReward(double amount) {
		if (amount > 0) {
			FlyupText objToSpawn = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
			objToSpawn.SmallMode = true;
			objToSpawn.Fire("+" + amount + " Credits", InviteButton.transform.position + new Vector3(0, 0, -1));
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

			if (OnCreditGrant != null) {
				OnCreditGrant();
			}
		}
	}

	void Instance_OnFBFriendsUpdated() {
		InviteTargets = UserManager.Instance.GetValidInviteFriends();
		// The invite button stays in the Invite state only while targets exist and the accumulated
		// InviteBountyTotal is under 50000; at 49999 it shows Invite, and at 50000 it shows Done.
		if (InviteTargets.Count > 0 && UserManager.Instance.User.GetResource("InviteBountyTotal").Count < 50000) {
			SetButtonToState(InviteButton, FBViralButtonState.Invite);
		} else {
			SetButtonToState(InviteButton, FBViralButtonState.Done);
		}
	}

    //Function that is called when invite dialog is loaded
	public void Init() {
		if (UserManager.Instance.GetExperiment("FBInvite")==2) {
			// The headline total is the per-friend amount times 1000, so 100 per friend shows as a
			// 100000 total, formatted by Util.CreditFormat.
			FriendRewardAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("InstallBounty").Count*1000);
			FriendIndividualAmount.text = "(Earn " + Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("InstallBounty").Count) + " credits per friend)";
		} else {
			FriendRewardAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("InviteBounty").Count*1000);
			FriendIndividualAmount.text = "(Earn " + Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("InviteBounty").Count) + " credits per invitation)";
		}
		LikeRewardAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("LikeReward").Count);
		LogInRewardAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("FBLoginReward").Count);

		// Commit pushes the new text into each label's mesh.
		LikeRewardAmount.Commit();
		LogInRewardAmount.Commit();
		FriendRewardAmount.Commit();
		FriendIndividualAmount.Commit();

		// The like check answers later through this callback, so UpdateBlocks also runs right away
		// to set the buttons before Content is shown.
		UserManager.Instance.CheckLike((result, amount) => {
			UpdateBlocks();
			ShowLikeReward(amount);
		});

		UpdateBlocks();
		Content.SetActive(true);

		StatsManager.Instance.LogEvent ("fbEarnCreditsDialogView", new Dictionary<string, object>() {
			{"playerLevel", UserManager.Instance.User.Level.LevelNum.ToString()},
		}, false, 0L, true, 0d, StatTarget.All);
	}

	public void Close() {
		// Content is hidden before OnClose fires, so listeners see the dialog as already hidden.
		Content.SetActive(false);
		if (OnClose != null) {
			OnClose();
		}
		base.Close();
	}

    //Function that updates the buttons
	void UpdateBlocks() {
		if (FB.IsLoggedIn) {
			SetButtonToState(LogInButton, FBViralButtonState.Done);
			if (UserManager.Instance.User.GetResource("LikeRewardGranted").Count >= 1) {
				SetButtonToState(LikeButton, FBViralButtonState.Done);
			} else {
				SetButtonToState(LikeButton, FBViralButtonState.Like);
			}

			Instance_OnFBFriendsUpdated();
		} else {
			SetButtonToState(LikeButton, FBViralButtonState.Like);
			SetButtonToState(InviteButton, FBViralButtonState.Invite);
			SetButtonToState(LogInButton, FBViralButtonState.LogIn);
		}
	}


	void OnApplicationPause(bool pauseStatus) {
		// On resume (pauseStatus false), and only while the content is showing, the like status is
		// checked again and any new like reward is shown.
		if (Content.activeInHierarchy && !pauseStatus) {
			UserManager.Instance.CheckLike((result, amount) => {
				UpdateBlocks();
				ShowLikeReward(amount);
			});
		}
	}

	void SetButtonToState(tk2dUIItem button, FBViralButtonState state) {
	}

	enum FBViralButtonState {
		LogInRequired,
		Done,
		LogIn,
		Like,
		Invite
	}
}
