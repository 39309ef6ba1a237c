/*
 * Tracks a user's progress through an ordered chain of quests, where the first uncollected quest
 * is the only one that advances. Update drives that quest and raises completion and halfway
 * events, and UpdateSortValue turns its progress into a sort key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Achievement == quest container 
/// </summary>
public class Achievement
{
    public event Action<Achievement> OnQuestComplete;
	public event Action<Achievement> OnQuestProgress;

	public string Set {get; set;} //set in which this Achievement is defined
	public List<global::Engine.Quest> SubQuests {get; set;}
	public double SortOrder {get; set;}
    /// <summary>
    /// Records that the current quest's halfway point was already handled, so it is handled at most
    /// once per quest; reset when a quest completes.
    /// </summary>
    public bool Above50 { get; set; }

    /// <summary>
    /// returns 1st not collected quest or null
    /// </summary>
    public Engine.Quest CurrentQuest(Engine.User user)
    {
		// Scans in list order, so a later quest is never current while an earlier one is
		// uncollected; an empty or fully collected list yields null.
		Engine.Quest result = null;
        
        for (int i = 0; i < SubQuests.Count; ++i)
        {
            Engine.Quest quest = SubQuests[i];
            
            if (!quest.IsCollected(user))
            {
                result = quest;
                break;
            }
        }
        return result;
    }

	public bool IsComplete(Engine.User user) {
		foreach (var quest in SubQuests) {
			if (!quest.IsCollected(user))
				return false;
		}
		return true;
	}

	//call instead of CurrentQuest + Engine.Quest.Update
	public void Update(Engine.User user) {
		bool percent50 = false;
		Engine.Quest currentQuest = CurrentQuest(user);
		if (currentQuest != null) {
			if (currentQuest.Update (user, out percent50))
			{
				if(this.OnQuestComplete != null)
                    OnQuestComplete(this);
                
                Above50 = false;
			}
			else if (percent50 
			            && !Above50)
			{
                Above50 = true;

                if (!currentQuest.AllOrNothing && OnQuestProgress != null)
                    OnQuestProgress(this);
			}
		}
	}

	public void UpdateSortValue(Engine.User user) {
		Engine.Quest current = this.CurrentQuest (user);
		if (current != null) {
			double currentResource = user.GetResource (current.TrackedResource).Count;
			double percent = currentResource / current.ResourceTarget;
			// Example: 25 of 100 gives (1 - 0.25) * 1000 + 1000 = 1750, so in-progress values run
			// from 2000 at zero to 1000 at target, and a finished chain gets 10000.
			SortOrder = (1 - percent) * 1000 + 1000;
		}
		else {
			SortOrder = 10000;
		}
	}
}
