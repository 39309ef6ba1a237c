/*
 * Second level-up popup. It shows the level number, one reward line and, optionally, VIP points,
 * and can send the player to a newly unlocked machine. Init picks the reward as the first version
 * does but fills a single middle line; for diamonds it shows the percentage gain over the previous
 * level. Open plays the intro tweens and, when VIP points are shown, opens a VIP toaster after a
 * delay. Every exit goes through OnClose, which cancels or dismisses that toaster before closing;
 * OK and close shrink the dialog first.
 */
using System;
using System.Linq;
using Assets.SlotMachineLogic;
using Engine;
using Engine.Config;
using Holoville.HOTween;
using UnityEngine;

public class LevelUpV2Dialog : DialogView {
	public event EventHandler OnComplete;
	public event EventHandler OnGotoMap;
	public event Action OnGotoNewMachine;

	public tk2dSprite LevelImage;
	public tk2dTextMesh LevelText;
	public tk2dUIItem OKButton;
	public tk2dUIItem GotoMachineButton;
	public tk2dUIItem CloseButton;

	public tk2dSprite FlairTL;
	public tk2dSprite FlairTR;
	public tk2dSprite FlairBL;
	public tk2dSprite FlairBR;

	public GameObject RewardObject;
	public tk2dSprite RewardImage;
	public tk2dTextMesh RewardTitle;
	public tk2dTextMesh RewardText;
	public tk2dTextMesh RewardTextMiddle;

	public GameObject VIPRewardObject;
	public tk2dTextMesh VIPRewardText;

	/// <summary>
	/// The VIP toaster and its delay tween, kept so that OnClose can dismiss or cancel them if the
	/// dialog shuts first.
	/// </summary>
	private ToasterConfig VIPToaster;
	private Tweener VIPToasterTween;
	/// <summary>
	/// Set by Init when a VIP points entry exists for the level; read by Open and at the end of
	/// Init.
	/// </summary>
	private bool ShowingVIP;

	private void Start(){
		OKButton.OnClick += OKButton_OnClick;
		GotoMachineButton.OnClick += GotoMachineButton_OnClick;
		// The close button, shown only in the NewMachine layout, acts exactly like OK.
		CloseButton.OnClick += OKButton_OnClick;
	}

	public override void Open() {
		base.Open();
		
		HOTween.From(FlairTL.transform, .35f, new TweenParms()
			.Prop("localPosition", new Vector3(-70f, 75f, 0f))
			.Delay(0.5f));

		HOTween.From(FlairTR.transform, .35f, new TweenParms()
			.Prop("localPosition", new Vector3(70f, 75f, 0))
			.Delay(0.5f));

		HOTween.From(FlairBL.transform, .35f, new TweenParms()
			.Prop("localPosition", new Vector3(-112f, 75f, -1f))
		    .Delay(0.5f));

		HOTween.From(FlairBR.transform, .35f, new TweenParms()
			.Prop("localPosition", new Vector3(112f, 75f, -1f))
			.Delay(0.5f));

		HOTween.From(LevelImage.transform, .75f, new TweenParms()
			.Prop("localScale", new Vector3(0f, 0f, 0f))
			.Delay(0.5f)
			.Ease(EaseType.EaseOutBounce));

		HOTween.From(transform, .75f, new TweenParms()
			.Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f))
			.Ease(EaseType.EaseOutBounce));

		SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip, 1.0f, 0.0f, -1f);

		if(ShowingVIP){
			// A From tween on an offset of 0.000001 barely moves the OK button. It acts as a 1.4 s
			// timer whose OnComplete shows the toaster.
			VIPToasterTween = HOTween.From(OKButton.transform, 1.4f, new TweenParms()
				.Prop("localPosition", OKButton.transform.localPosition + new Vector3(0.000001f, 0f, 0f))
				.OnComplete(()=> {
					var uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
					 VIPToaster = uiLogic.ShowVIPToaster(new ToasterConfig {IgnoreDuration = true});
				}));
		}
	}

	private void GotoMachineButton_OnClick(){
		// Closes without the shrink animation before raising OnGotoNewMachine.
		OnClose(false);

		if(OnGotoNewMachine != null){
			OnGotoNewMachine();
		}
	}

	private void OKButton_OnClick(){
		AdManager.Instance.TriggerAdHook("after_level_up");

		if(OnComplete != null){
			OnComplete(this, EventArgs.Empty);
		}

		OnClose(true);
	}

	public void OnClose(bool animate = true){
		var uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));

		if(VIPToasterTween != null)
			VIPToasterTween.Kill();

		if(VIPToaster != null)
			uiLogic.Toaster.DismissToaster(VIPToaster);

		if(animate){
			// Shrinks to zero over 0.25 s and calls base.Close only after that, so the dialog
			// stays open during the tween.
			HOTween.To(transform, .25f, new TweenParms()
			.Prop("localScale", new Vector3(0f, 0f, 0f))
			.OnComplete(()=>{
				base.Close();
			}));
		} else {
			base.Close();
		}
	}

	public void Init(Level newLevel, bool hasNewBet, double newBet){
		GotoMachineButton.gameObject.SetActive(false);
		CloseButton.gameObject.SetActive(false);

		string type = newLevel.DialogType;
		if(newLevel.DialogType == "NewMachine"){
			var bundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"));
			var needle = bundles.Find(m => m.Level == newLevel.LevelNum);

			if(needle == null || needle.Name == "ComingSoon"){
				type = "Credits";
			}
		} else if(newLevel.DialogType == "Bet"){
			if(!hasNewBet){
				type = "Credits";
			}
		}

		// Config of the level just below; only the XP case reads it.
		var prevLevel = GameConfig.Instance.Levels.Find(l => l.LevelNum == (newLevel.LevelNum - 1));

		switch(type){
			case "Credits":
				RewardImage.SetSprite("Icon-Credits");
				RewardTextMiddle.text = "+" + newLevel.CreditGrant.ToString("n0") + " Credits";

				RewardTitle.text = string.Empty;
				RewardText.text = string.Empty;
				break;
			case "Bet":
				RewardImage.SetSprite("Icon-More-Credits");
				RewardTextMiddle.text = "Max Bet increased to " + newBet.ToString("n0") + "!";

				RewardTitle.text = string.Empty;
				RewardText.text = string.Empty;
				break;
			case "XP":
				var previousMult = prevLevel.ExpSpinMultiplier;
				var newMult = newLevel.ExpSpinMultiplier;

				// Percentage rise of the spin multiplier, rounded down. For example, going from 2
				// to 3 gives floor((1.5 - 1) * 100) = 50.
				var Percent = Math.Floor(((newMult / previousMult) - 1) * 100);


				RewardImage.SetSprite("Icon-More-Gems");
				RewardTextMiddle.text = "Bets yield " + Percent + "% more Diamonds!";

				RewardTitle.text = string.Empty;
				RewardText.text = string.Empty;
				break;
			case "DailyBonus":
				RewardImage.SetSprite("Icon-Bigger-Bonus");
				RewardTextMiddle.text = "Daily Bonus increased to " + newLevel.DailyBonus.ToString("n0") + " Credits";

				RewardTitle.text = string.Empty;
				RewardText.text = string.Empty;
				break;
			case "NewMachine":
				var bundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"));
				var needle = bundles.Find(m => m.Level == newLevel.LevelNum);

				RewardImage.SetSprite("Icon-New-Machine");
				RewardTextMiddle.text = "New machine unlocked!";

				RewardTitle.text = string.Empty;
				RewardText.text = string.Empty;

				// When the machine exists, OK is replaced by the go-to-machine and close buttons.
				if(needle != null){
					GotoMachineButton.gameObject.SetActive(true);
					CloseButton.gameObject.SetActive(true);
					OKButton.gameObject.SetActive(false);
				}
				break;
		}
		RewardText.Commit();

		LevelText.text = newLevel.LevelNum.ToString();
		LevelText.Commit();
		
		if(VIPRewardObject != null && VIPRewardText != null){
			var canShow = VIPPurchaseDialog.CanShow();
			VIPRewardObject.SetActive(canShow);

			if(canShow){
				var model = GameConfig.Instance.VIPPoints.FirstOrDefault(p => p.Level == newLevel.LevelNum);
				if(model != null){
					VIPRewardText.text = string.Format("+{0} VIP Points", model.Points);
					ShowingVIP = true;
				} else {
					VIPRewardObject.SetActive(false);
				}
			}
		}

		// Without the VIP block, the reward group moves down 25 units.
		if(!ShowingVIP){
			RewardObject.transform.localPosition = new Vector3(RewardObject.transform.localPosition.x, RewardObject.transform.localPosition.y - 25f, RewardObject.transform.localPosition.z);
		}
	}
}
