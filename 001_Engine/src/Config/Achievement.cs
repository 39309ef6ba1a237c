/*
 * Holds an achievement's configuration and builds the string keys for the user resources that
 * track it. Counting keys are "HR" plus the action plus an optional target, completion keys are
 * "Completed_" plus the Id, and group completion keys are "HRCompletedGroup" plus the group
 * number. Complete passes a completion resource with Count 1 and a Credits resource with Count
 * CreditReward to user.UpdateResource. For Spin achievements that target Win or Lose, it then
 * zeroes both spin counters.
 */
using System;
using System.Text;

namespace Engine.Config
{
	public class Achievement
    {
		#region Variables
        private string id;
        private int group;
        private string title;
        private string icon;
        private string description;
        private string action;
        private int count;
        private string target;
        private int creditReward;
		#endregion

		#region Behavior
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

		public int Group
		{
			get
			{
				return group;
			}
			set
			{
				group = value;
			}
		}
        
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        
        public string Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }
        
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        
        public string Action
        {
            get
            {
                return action;
            }
            set
            {
                action = value;
            }
        }

		public int Count
		{
			get
			{
				return count;
			}
			set
			{
				count = value;
			}
		}
        
        public string Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }
        
        public int CreditReward
        {
            get
            {
                return creditReward;
            }
            set
            {
                creditReward = value;
            }
        }
		#endregion

		#region Methods
		// Gets the key used for the counting resource
		public string GetResourceKey() {
			// Delegates to the static string overload, so Action "Spin" with Target "Win" gives
			// "HRSpinWin".
			return GetResourceKey(Action, Target);
		}

		// Returns the key used for the completion resource
		public string GetCompletionKey() {
			// Id "A1" gives "Completed_A1"; unlike counting keys, this one has no "HR" prefix.
			return "Completed_" + Id;
		}

		public void Complete(User user)
		{
			// Set the completion resource
			user.UpdateResource(new Resource
			{
			    Name = GetCompletionKey(),
				Count = 1
			});

			// Reward the credits
			user.UpdateResource(new Resource
			{
			    Name = "Credits",
			    Count = CreditReward
			});

			// Spin Win and Lose fix
            string winKey;
            string loseKey;
			// Compares against the enum member's name, so Action must be stored spelled exactly as
			// AchievementAction.Spin.ToString() returns it.
			if (Action == AchievementAction.Spin.ToString()) {
				// Any other Spin target, or an empty one, leaves the spin counters untouched.
				if (Target == "Win" || Target == "Lose") {
					winKey = GetResourceKey(Action, "Win");
					loseKey = GetResourceKey(Action, "Lose");
					// Both counters are reset whichever of Win or Lose this achievement targeted,
					// and each is checked with ContainsKey before indexing, so an absent counter
					// is skipped rather than looked up.
					if (user.Resources.ContainsKey(winKey)) user.Resources[winKey].Count = 0;
					if (user.Resources.ContainsKey(loseKey)) user.Resources[loseKey].Count = 0;
				}
			}
		}
		
		// Gets the completion key for a group
		public static string GetGroupCompletionKey(int groupId) {
			// groupId 3 gives "HRCompletedGroup3".
			return "HRCompletedGroup" + groupId;
		}

		// Form the key using the Action and the Target (if applicable)
		public static string GetResourceKey(string action, string target) {
			StringBuilder key = new StringBuilder();
			key.Append("HR" + action);
			// A null or empty target leaves only "HR" plus the action, so ("Spin", null) gives
			// "HRSpin".
			if (!String.IsNullOrEmpty(target)) key.Append(target);
			return key.ToString();
		}
		
		// Form the key using the Action and the Target (if applicable)
		public static string GetResourceKey(AchievementAction action, string target = null) {
			// The enum member's name becomes the action part, so this overload and the string
			// overload give equal keys when the names match.
			return GetResourceKey(action.ToString(), target);
		}
		#endregion
    }
}
