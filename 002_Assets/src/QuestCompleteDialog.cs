/*
 * Presents the reward for an achievement's current quest. Init caches the quest, fills the texts,
 * swaps stars, reward backgrounds and progress bar to a flash shader, then tweens the bar from
 * empty to full; when that ends, the earned stars and rewards appear under a white flash that
 * fades before the collect button shows. Collecting grants the quest, updates the achievement and
 * notifies listeners through OnClose, OnReward and the user manager's quest reminder.
 */
using UnityEngine;
using HOTween = Holoville.HOTween.HOTween;
using TweenParms = Holoville.HOTween.TweenParms;
using System;

public class QuestCompleteDialog : DialogView {

	public tk2dUIItem 		CollectButton;

	public tk2dTextMesh		Title;
	public tk2dTextMesh		RewardCredits;
	public tk2dTextMesh		RewardExp;
	public tk2dTextMesh		ProgText;
	public tk2dTextMesh		DescriptionText;

	public tk2dClippedSprite	ProgBar;

	public tk2dSprite			star1;
	public tk2dSprite			star2;
	public tk2dSprite			star3;
	public tk2dSprite			rewardBG1;
	public tk2dSprite			rewardBG2;


	public bool 			IsOpen;

	/// <summary>
	/// OnClose fires before OnReward, both after the quest has been collected.
	/// </summary>
	public event Action		OnClose;
	public event Action		OnReward; // when they actually get their reward

	/// <summary>
	/// Cached in Init; Collect may advance the achievement, but this field still names the
	/// collected quest for the stats event.
	/// </summary>
	private Engine.Quest	cur;
	private double			resourceTarget;

	private Achievement		curAchievement;

	private float			flash;
	private float			progVal;

	// Use this for initialization
	void Start () {
		CollectButton.OnClick += CollectButton_OnClick;
	}
	
	/// <summary>
	/// Relies on Init having set cur and curAchievement; Init keeps this button hidden until its
	/// animations finish.
	/// </summary>
	protected void CollectButton_OnClick () {
		Close ();

		double credReward = cur.RewardCredits;
		double expReward = cur.GetExpReward(UserManager.Instance.User);

		SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

		// this may change the current quest
		double credGranted = cur.Collect(UserManager.Instance.User);
		StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "achievements", credGranted);

		// stats
		StatsManager.Instance.LogEvent("achievement_credit_grant", 
	  	  new System.Collections.Generic.Dictionary<string, object> {
                         {"name", cur.Name},
                         {"amount", credGranted.ToString()}
                    });	

		// Runs after Collect so the achievement sees the quest's new state.
		curAchievement.Update(UserManager.Instance.User);

		IsOpen = false;

		// Notify new credit count in main page and trigger the close of quest dialog
		if (OnClose != null)
			OnClose.Invoke();

		//Notify main page about credit reward
		if (OnReward != null)
			OnReward.Invoke();

		// refresh the quest button display
		UserManager.Instance.RaiseQuestCompleteReminder();

		AdManager.Instance.TriggerAdHook( "after_achievement_complete" );
	}
	
	public void Init(Achievement ach){

		curAchievement = ach;

		// Must not be null, since it is used straight away; call Init only for an achievement
		// whose current quest exists.
		cur = ach.CurrentQuest(UserManager.Instance.User);

		resourceTarget = cur.ResourceTarget;
		Title.text = cur.Title;
		Title.Commit();
		DescriptionText.text = cur.Description;
		DescriptionText.Commit();
		
		RewardCredits.text = Util.CreditFormat(cur.RewardCredits, false, false, Util.DecimalFormat.NoDecimals);
		RewardExp.text = Util.CreditFormat(cur.GetExpReward(UserManager.Instance.User), true, true, Util.DecimalFormat.NoDecimals);
		RewardCredits.Commit();
		RewardExp.Commit();
		RewardExp.gameObject.SetActive(false);
		RewardCredits.gameObject.SetActive(false);
		
		SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardAppear") as AudioClip);

		IsOpen = true;

		// log the achievement that was completed
		StatsManager.Instance.LogEvent("achievementComplete", 
		                               new System.Collections.Generic.Dictionary<string, object> {
			                              {"achievementName", cur.Name},
			                              {"playerLevel", UserManager.Instance.User.Level.LevelNum.ToString()},
			                              {"payerStatus", UserManager.Instance.User.Stats.PayerStatus.ToString()},
			                          });


		// The flash shader has to be in place before Flash is assigned below, because the setter
		// writes its "_Amount" value into these materials.
		Shader s = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");
		star1.GetComponent<Renderer>().material.shader = s;
		star2.GetComponent<Renderer>().material.shader = s;
		star3.GetComponent<Renderer>().material.shader = s;
		rewardBG1.GetComponent<Renderer>().material.shader = s;
		rewardBG2.GetComponent<Renderer>().material.shader = s;
		ProgBar.GetComponent<Renderer>().material.shader = s;
		
		star1.gameObject.SetActive(false);
		star2.gameObject.SetActive(false);
		star3.gameObject.SetActive(false);
		CollectButton.gameObject.SetActive(false);

		// Assigning through the properties, not the fields, resets the materials, the bar clip and
		// the progress text before the tween starts.
		Flash = 0;
		ProgVal = 0;
		int pos = ach.SubQuests.IndexOf(cur);
		// HOTween finds ProgVal and Flash by these name strings, so renaming either property
		// breaks the animation. Stars shown follow the quest index: 0 shows star1, 1 adds star2, 2
		// or more shows all three.
		HOTween.To(this, 2, new TweenParms().Prop("ProgVal",1).Ease (Holoville.HOTween.EaseType.Linear).OnComplete ( () => {
			Flash = 1;
			star1.gameObject.SetActive(true);
			if(pos >= 1)
				star2.gameObject.SetActive(true);
			if (pos >= 2)
				star3.gameObject.SetActive(true);
			RewardExp.gameObject.SetActive(true);
			RewardCredits.gameObject.SetActive(true);
			HOTween.To(this, 1, new TweenParms().Prop("Flash", 0f).OnComplete ( () => {	CollectButton.gameObject.SetActive(true);  }));
		}));
	}

	public float Flash { 
		get { 
			return flash;
		} 
		set {
			flash = value;
			star1.GetComponent<Renderer>().material.SetFloat("_Amount", value);
			star2.GetComponent<Renderer>().material.SetFloat("_Amount", value);
			star3.GetComponent<Renderer>().material.SetFloat("_Amount", value);
			rewardBG1.GetComponent<Renderer>().material.SetFloat("_Amount", value);
			rewardBG2.GetComponent<Renderer>().material.SetFloat("_Amount", value);
			ProgBar.GetComponent<Renderer>().material.SetFloat("_Amount", value);
		}
	}

	public float ProgVal { 
		get { 
			return progVal;
		} 
		set {
			progVal = value;
			ProgBar.ClipRect = new Rect(0,0,progVal, 1);
			// Shows animated progress against the target: ProgVal 0.5 with a target of 1000 shows
			// the values 500 and 1000 joined by a slash.
			ProgText.text = Util.CreditFormat(progVal * resourceTarget, false, false, Util.DecimalFormat.NoDecimals) + "/" + Util.CreditFormat(resourceTarget, false, false, Util.DecimalFormat.NoDecimals);
			ProgText.Commit();
		}
	}
}
