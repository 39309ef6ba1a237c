/*
 * Holds a quest that tracks one user resource toward a target. Completion and collection are
 * stored as user resources whose names are built from the quest name. Update records completion
 * once the tracked count reaches the target. Collect pays only after that, and at most once.
 */
using System;

namespace Engine
{
    public class Quest
    {
        private string name;
        private string title;
        private string description;
        private string trackedResource;
        private double resourceTarget;
        private string clearedResourceOnComplete;
        private double rewardCredits;
        private string rewardExpSize;
        private bool allOrNothing;
        public Quest () {}

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string TrackedResource
        {
            get { return trackedResource; }
            set { trackedResource = value; }
        }

        public double ResourceTarget
        {
            get { return resourceTarget; }
            set { resourceTarget = value; }
        }

        public string ClearedResourceOnComplete
        {
            get { return clearedResourceOnComplete; }
            set { clearedResourceOnComplete = value; }
        }

        public double RewardCredits
        {
            get { return rewardCredits; }
            set { rewardCredits = value; }
        }

        public string RewardExpSize
        {
            get { return rewardExpSize; }
            set { rewardExpSize = value; }
        }

        public bool AllOrNothing
        {
            get { return allOrNothing; }
            set { allOrNothing = value; }
        }

        /// <summary>
        /// String concatenation treats a null Name as empty, so the token still forms.
        /// </summary>
        public string GetCompletionToken()
        {
            return "Quest_" + Name + "_Completed";
        }

        public string GetCollectionToken()
        {
            return "Quest_" + Name + "_Collected";
        }

        public bool IsCompleted(User user)
        {
            // Completion is a flag held as a count above zero on the token resource.
            return user.GetResource(GetCompletionToken()).Count > 0;
        }

        /// <summary>
        /// Returns true only when this call newly marks completion. above50 is false only when the
        /// count is below half the target: with target 10, a count of 4 gives false and a count of
        /// 5 gives true. When the quest is already completed, above50 stays true.
        /// </summary>
        public bool Update(User user, out bool above50)
        {
            above50 = true;
            if (IsCompleted(user))
                return false;

            // Return true if you changed the state of the user
            if (user.GetResource(TrackedResource).Count >= ResourceTarget)
            {
                // Nothing here clears this token, so later calls take the early return.
                user.GetResource(GetCompletionToken()).Count = 1;
                return true;
            }
            else
            {
                if (user.GetResource(TrackedResource).Count < ResourceTarget/2) {
                    above50 = false;
                }
                return false;
            }
        }

        public bool IsCollected(User user)
        {
            return user.GetResource(GetCollectionToken()).Count >= 1;
        }

        /// <summary>
        /// Returns the credits paid, or 0 when the quest is not completed or was already collected.
        /// Exp is granted too but is not included in the return value.
        /// </summary>
        public double Collect(User user)
        {
            if (IsCompleted(user))
            {
                if (!IsCollected(user))
                {
                    user.UpdateResource(new Resource { Name = "Credits", Count = RewardCredits });
                    user.UpdateResource(new Resource { Name = "Exp", Count = GetExpReward(user) });
                    // Setting the collection token after granting the rewards makes any repeat
                    // call return 0 without paying again.
                    user.GetResource(GetCollectionToken()).Count = 1;
                    if (!String.IsNullOrEmpty(ClearedResourceOnComplete))
                    {
                        // An optional resource, such as accumulated progress, is reset to zero
                        // once the reward is taken.
                        user.GetResource(ClearedResourceOnComplete).Count = 0;
                    }
                    return RewardCredits;
                }
            }

            return 0;
        }

        /// <summary>
        /// Only "large" and "medium" are matched; any other value, including null, falls through to
        /// the small reward from the user's level.
        /// </summary>
        public double GetExpReward(User user)
        {
            double exp = 0;
            switch (RewardExpSize)
            {
                case "large":
                    exp = user.Level.QuestLargeReward;
                    break;
                case "medium":
                    exp = user.Level.QuestMediumReward;
                    break;
                default:
                    exp = user.Level.QuestSmallReward;
                    break;
            }

            return exp;
        }
    }
}
