/*
 * Fills the achievements screen from the user's resources and the game config. Each group UI at
 * index g shows the config achievements whose Group is g + 1, in config order. Slots beyond that
 * list, and every slot in groups after one not fully completed, are locked and send clicks to
 * OnLockedClick. Open slots show title, icon and completion and send their config entry to
 * OnInfoClick. Build also sets the music source volume from the user's mute setting.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class AchievementDialog : MonoBehaviour 
{
	public List<AchievementGroupUI> Groups;
	public tk2dUIItem PlayButton;
	public tk2dUIItem RulesButton;
	public tk2dUIItem LobbyButton;
	public tk2dTextMesh WaterText;
	public tk2dTextMesh FireText;
	public tk2dTextMesh LightningText; 
	public tk2dUIItem LockedDialogButton;

	public System.Action<Engine.Config.Achievement> OnInfoClick;
	public System.Action OnLockedClick;

	// Use this for initialization
	void Start () {
	}

	public void ShowLockedDialog(string text)
	{
		// Looks up the scene's UILogic on each call and shows its generic dialog with a fixed
		// LOCKED title.
		UILogic uiLogic = (UILogic)GameObject.FindObjectOfType (typeof(UILogic));
		uiLogic.ShowGenericDialog("LOCKED", text, null, false);
	}

	public void Build(Engine.User user, Engine.GameConfig config)
    {
		Engine.Resource water = user.GetResource("Water");
		WaterText.text = water.Count.ToString ();
		Engine.Resource fire = user.GetResource("Fire");
        FireText.text = fire.Count.ToString();
		Engine.Resource lightning = user.GetResource("Lightning");
        LightningText.text = lightning.Count.ToString();

		bool isNextSetUnlocked = true; //next set is unlocked if and only if _previous_ one is completed entirely
		for (int g = 0; g < Groups.Count; g++) 
		{
			AchievementGroupUI group = Groups[g];
			int groupId = g + 1;
			Engine.Config.Achievement[] configSet = config.Achievements.Where (a => a.Group == groupId).ToArray ();

			int numberOfCompletedItemsInGroup = 0;
			IEnumerable<Engine.Config.Achievement> activeAchievements = Engine.GameConfig.Instance.GetActiveAchievements(user, groupId);


			for(int i = 0; i < group.Items.Count; i++)
			{
				Engine.Config.Achievement achievement = (i < configSet.Length) ? configSet[i] : null;
                bool isLocked = (achievement == null) || !isNextSetUnlocked;

                if (isLocked)
                {
                    group.Lock(i);

                    group.OnClick(i, () => 
                    {
                        if (OnLockedClick != null)
                        {
                            OnLockedClick();
                        }
                    });
                }
                else
                {
				    group.SetText(i, achievement.Title, achievement.Icon);
                    // Completion is read from whether the achievement's completion key is present
                    // in the user's resources, not from progress counts.
                    bool isCompletedForUser = user.Resources.ContainsKey (achievement.GetCompletionKey ());
                    group.Complete(i, isCompletedForUser);
				    if (isCompletedForUser)
                    {
                        ++numberOfCompletedItemsInGroup;
                    }
				    // The achievement local is declared inside the loop, so each click handler
				    // keeps its own entry.
				    group.OnClick (i, () => 
				                   {
					                  if(OnInfoClick != null)
						                   OnInfoClick(achievement);
				                   }
					);
                }
			}

			// A group with no config achievements also blocks, so it locks every later group; e.g.
			// a first group with 2 of 3 done leaves all of group 2 locked. Once false, the flag
			// stays false for the rest of the loop.
			if (numberOfCompletedItemsInGroup != configSet.Length ||
			    configSet.Length == 0) 
			{
				isNextSetUnlocked = false;
			}
			else
			{
				group.ShowCompleted();
			}
		}

		AudioSource musicSource = GetComponent<AudioSource> ();
		if (musicSource != null)
		{
			if (UserManager.Instance.User.MuteMusic)
			{
                musicSource.volume = 0;
            }
			else
			{
                musicSource.volume = 1;
			}
		}
	}
}
