/*
 * Holds one reward tied to an achievement group: a group id, a type string, an integer amount and
 * display text, all exposed through plain get/set properties.
 */
using System;

namespace Engine.Config
{
    public class AchievementGroupReward
    {
        int _groupId;
        string _type;
        int _amount;
        string _rewardText;

        public AchievementGroupReward() { }

        public int Group { get { return _groupId; } set { _groupId = value; } }
        public string Type { get { return _type; } set { _type = value; } }
        public int Amount { get { return _amount; } set { _amount = value; } }
        public string RewardText { get { return _rewardText; } set { _rewardText = value; } }
    }
}
