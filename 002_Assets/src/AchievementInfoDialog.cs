/*
 * Shows one config achievement's title, description, credit reward and the user's progress toward
 * its count, and closes through the okay button after calling OnClose.
 */
using System;


using UnityEngine;
using Engine;

public class AchievementInfoDialog : DialogView
{
    public tk2dTextMesh ProgressText;
	public tk2dClippedSprite ProgressFill;
	public tk2dTextMesh Title;
    public tk2dTextMesh Description;
    public tk2dTextMesh CreditReward;
	public tk2dUIItem OkayButton;

    public System.Action OnClose;

	// Use this for initialization
	void Start ()
    {
        if (OkayButton != null)
        {
            OkayButton.OnClick += OkayButton_OnClick;
        }
    }

    void OkayButton_OnClick()
    {
        if (OnClose != null)
        {
            OnClose();
        }
        // Cleared after firing so a handler set for one showing does not run again on a later
        // close.
        OnClose = null;

        Close();
    }

	public void Build(Engine.Config.Achievement achievement, Engine.User user)
    {
        if (achievement == null)
        {
            return;
        }

		Title.text = achievement.Title;
        Description.text = achievement.Description;
        CreditReward.text = achievement.CreditReward.ToString();

		string achievementResourceKey = achievement.GetResourceKey();
		int userProgress = (int)user.GetResource(achievementResourceKey).Count;
		int target = achievement.Count;
        // A stored completion key shows a full bar even if the counted resource is lower; higher
        // counts are clamped, e.g. 7 of target 5 shows "5 / 5" and a clip width of 1.
        if(user.Resources.ContainsKey(achievement.GetCompletionKey()))
        {
            userProgress = target;
        }
		if (userProgress > target) {
			userProgress = target;
		}
		ProgressText.text = string.Format ("{0} / {1}", userProgress, target);

		float full = (float)userProgress / (float)target;
		if (ProgressFill != null)
		{
			Rect newClipRect = ProgressFill.ClipRect;
			newClipRect.width = full;
			ProgressFill.ClipRect = newClipRect;
		}
	}
}
