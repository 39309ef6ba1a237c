/*
 * Level-up popup that shows the reward for a new level, with an OK button and a button to go to a
 * newly unlocked machine. Init has to run first. It picks the reward type from the level's
 * DialogType and falls back to credits when the promised machine or bet is not available. It then
 * fills the image and texts and shows VIP points when allowed. Open plays the intro tweens and
 * sound. OK fires the after_level_up ad hook, raises OnComplete and closes; the machine button
 * closes and raises OnGotoNewMachine.
 */
using System;
using System.Linq;
using Assets.SlotMachineLogic;
using Engine;
using Engine.Config;
using Holoville.HOTween;
using UnityEngine;

public class LevelUpDialog : DialogView {
	public event EventHandler OnComplete;
	public event EventHandler OnGotoMap;
	public event Action OnGotoNewMachine;

	public tk2dSprite RewardImage;
	public tk2dTextMesh RewardText;
	public tk2dTextMesh LevelText;
	public tk2dUIItem OKButton;
	public tk2dUIItem GotoMachineButton;

	public tk2dSprite FlairTL;
	public tk2dSprite FlairTR;
	public tk2dSprite FlairBL;
	public tk2dSprite FlairBR;

	public GameObject VIPInfo;
	public tk2dTextMesh VIPPointText;

	private void Start(){
		OKButton.OnClick += OKButton_OnClick;
		GotoMachineButton.OnClick += GotoMachineButton_OnClick;
	}

	public override void Open() {
		base.Open();

		// HOTween.From animates each target from the given value back to its current one. The
		// flairs slide in from these positions, and the reward image and the whole dialog bounce
		// up from 0.3 scale. The delays stagger them: reward image at 0.5 s, top flairs at 0.7 s,
		// bottom flairs at 0.9 s.
		HOTween.From(FlairTL.transform, 0.5f, new TweenParms()
			.Prop("localPosition", new Vector3(-91.54235f, 12.71515f, 7.016357f))
			.Delay(0.7f));
		HOTween.From(FlairBL.transform, 0.5f, new TweenParms()
			.Prop("localPosition", new Vector3(-133.8969f, -21.07611f, 3.7f))
			.Delay(0.9f));

		HOTween.From(FlairTR.transform, 0.5f, new TweenParms()
			.Prop("localPosition", new Vector3(88.20316f, 12.71515f, 7.016357f))
			.Delay(0.7f));
		HOTween.From(FlairBR.transform, 0.5f, new TweenParms()
			.Prop("localPosition", new Vector3(136.4521f, -21.07611f, 3.7f))
			.Delay(0.9f));

		HOTween.From(RewardImage.transform, 0.5f, new TweenParms()
			.Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f))
			.Delay(0.5f)
			.Ease(EaseType.EaseOutBounce));

		HOTween.From(transform, 1f, new TweenParms()
			.Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f))
			.Ease(EaseType.EaseOutBounce));

		SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip, 1.0f, 0.0f, -1f);
	}

	private void GotoMachineButton_OnClick(){
		Close();

		if(OnGotoNewMachine != null){
			OnGotoNewMachine();
		}
	}

	private void OKButton_OnClick(){
		AdManager.Instance.TriggerAdHook("after_level_up");

		if(OnComplete != null){
			OnComplete(this, EventArgs.Empty);
		}

		Close();
	}

	public void Init(Level newLevel, bool hasNewBet){
		// Resets to the single-button layout: the machine button is hidden and OK sits at its
		// centred x. The NewMachine case below may move OK to -81 and show the machine button.
		GotoMachineButton.gameObject.SetActive(false);
		var newOKPos = OKButton.transform.localPosition;
		newOKPos.x = -4.153309f;
		OKButton.transform.localPosition = newOKPos;

		string type = newLevel.DialogType;
		// A NewMachine level with no bundle for this level, or only the ComingSoon placeholder,
		// shows credits instead. A Bet level shows credits when hasNewBet is false.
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

		switch(type){
			case "Credits":
				RewardImage.SetSprite("coins_large");
				// "n0" formats with group separators and no decimals, for example 25000 as 25,000
				// under an English culture.
				RewardText.text = "You have received\r\n" + newLevel.CreditGrant.ToString("n0") + " Credits!";
				break;
			case "Bet":
				RewardImage.SetSprite("levelup_imageMaxbet");
				RewardText.text = "Your Maximum bet\r\namount has increased!";
				break;
			case "XP":
				RewardImage.SetSprite("levelup_imageDiamond");
				RewardText.text = "Your bets will now\r\nyield more diamonds!";
				break;
			case "DailyBonus":
				RewardImage.SetSprite("coins_large");
				RewardText.text = "Your Daily Bonus\r\nis now " + newLevel.DailyBonus + " Credits!";
				break;
			case "NewMachine":
				RewardImage.SetSprite("levelup_imageNewmachine");
				RewardText.text = "You have unlocked\r\na new slot machine!";

				var bundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"));
				var needle = bundles.Find(b => b.Level == newLevel.LevelNum);
				if(needle != null){
					GotoMachineButton.gameObject.SetActive(true);
					var oldPos = OKButton.transform.localPosition;
					oldPos.x = -81;
					OKButton.transform.localPosition = oldPos;
				}
				break;
		}
		RewardText.Commit();

		LevelText.text = "Level " + newLevel.LevelNum;
		LevelText.Commit();

		if(VIPInfo != null && VIPPointText != null){
			// The VIP block shows only when VIPPurchaseDialog allows it; if no points entry exists
			// for this level, it is hidden again.
			var canShow = VIPPurchaseDialog.CanShow();
			VIPInfo.SetActive(canShow);

			if(canShow && GameConfig.Instance.VIPPoints != null){
				var model = GameConfig.Instance.VIPPoints.FirstOrDefault(p => p.Level == newLevel.LevelNum);
				if(model != null){
					VIPPointText.text = string.Format("+{0}\nVIP", model.Points);
				} else {
					VIPInfo.SetActive(false);
				}
			}
		}
	}
}
