/*
 * Fills one achievement row from the user's state. Init stores the achievement, asks it for the
 * user's current quest, and sets the title, description, stars, progress bar and reward icon from
 * that quest; Refresh runs Init again with the stored achievement. A finished achievement shows
 * its last sub-quest with the Done marker and no progress or reward.
 */
using UnityEngine;

public class QuestBar : MonoBehaviour {
	
	public tk2dSprite Star1;
	public tk2dSprite Star2;
	public tk2dSprite Star3;

	public tk2dTextMesh Title;
	public tk2dTextMesh Description;
	public tk2dTextMesh RewardLabel;
	public tk2dTextMesh ProgressBarText;

	public GameObject SmallReward;
	public GameObject MediumReward;
	public GameObject LargeReward;

	public tk2dClippedSprite ProgressBar;
	public tk2dSprite ProgressBarBG;
	
	public GameObject Done;
	public GameObject RightSide;

	/// <summary>
	/// Set by Init; Refresh does nothing while it is still null.
	/// </summary>
	private Achievement Achievement;

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Collects the current quest only if it is completed, then redraws the row so the next quest
	/// or the finished state shows.
	/// </summary>
	void CollectButton_OnClick () {
		Engine.User u = UserManager.Instance.User;
		Engine.Quest q = Achievement.CurrentQuest(u);
		if(q != null && q.IsCompleted(u))
			q.Collect(u);
		Init(Achievement);
	}

	public void Refresh(){
		if(Achievement != null)
			Init (Achievement);
	}
	public void Init(Achievement achieve){
		Achievement = achieve;

		Engine.User u = UserManager.Instance.User;

		Engine.Quest cur = achieve.CurrentQuest(u);	
		// A null current quest changes the row only when the whole achievement is complete;
		// otherwise the row keeps what it last showed.
		if(cur == null){
			if(Achievement.IsComplete(u)){
				cur = achieve.SubQuests[achieve.SubQuests.Count - 1];
				Title.text = cur.Title;
				Title.Commit();
				Description.text = cur.Description;
				Description.Commit();
				Star1.SetSprite("achievement_star_dark");
				Star2.SetSprite("achievement_star_dark");
				Star3.SetSprite("achievement_star_dark");
				Done.SetActive(true);

				ProgressBar.gameObject.SetActive(false);
				ProgressBarBG.gameObject.SetActive(false);
				RewardLabel.gameObject.SetActive(false);
				LargeReward.gameObject.SetActive(false);
				MediumReward.gameObject.SetActive(false);
				SmallReward.gameObject.SetActive(false);
			}
		}
		else{
			LargeReward.gameObject.SetActive(false);
			MediumReward.gameObject.SetActive(false);
			SmallReward.gameObject.SetActive(false);

			Star1.SetSprite("achievement_star_light");
			Star2.SetSprite("achievement_star_light");
			Star3.SetSprite("achievement_star_light");
			RightSide.SetActive(true);
			// The quest's index in SubQuests sets how many stars turn dark: index 0 leaves all
			// three light, 1 darkens Star1, 2 darkens Star1 and Star2, and any other index matches
			// no case.
			int pos = achieve.SubQuests.IndexOf(cur);
			switch(pos){
			case 1:
				Star1.SetSprite("achievement_star_dark");
				break;
			case 2:
				Star1.SetSprite("achievement_star_dark");
				Star2.SetSprite("achievement_star_dark");
				break;
		
			}

			Title.text = cur.Title;
			Title.Commit();
			Description.text = cur.Description;
			Description.Commit();

			if(cur.IsCompleted(u)){
				Done.SetActive(false);
				ProgressBar.gameObject.SetActive(false);
				ProgressBarBG.gameObject.SetActive(false);
				RewardLabel.gameObject.SetActive(false);
			}
			else{
				Done.SetActive(false);
				ProgressBar.gameObject.SetActive(true);
				ProgressBarBG.gameObject.SetActive(true);
				RewardLabel.gameObject.SetActive(true);
				double res = u.GetResource (cur.TrackedResource).Count;
				float width = 0;

				// All-or-nothing quests keep width 0 and always read "0/1".
				if(cur.AllOrNothing){
					ProgressBarText.text = "0/1";
				}
				else{
					// Fraction of the target reached, used as the clip width: 250 of 1000 gives
					// 0.25, so a quarter of the bar shows.
					width = (float) (res / cur.ResourceTarget);
					ProgressBarText.text = Util.CreditFormat(res, false, false, Util.DecimalFormat.NoDecimals) + "/" + Util.CreditFormat(cur.ResourceTarget, false, false, Util.DecimalFormat.NoDecimals);
				}
				
				ProgressBar.ClipRect = new Rect(0,0,width, 1);
				ProgressBarText.Commit();
			}
			string size = cur.RewardExpSize;
			// Any size other than "large" or "medium", null included, shows the small reward icon.
			switch(size){
			case "large":
				LargeReward.gameObject.SetActive(true);
				break;
			case "medium":
				MediumReward.gameObject.SetActive(true);
				break;
			default:
				SmallReward.gameObject.SetActive(true);
				break;
			}

		}
	}
}
