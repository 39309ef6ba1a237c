/*
 * Grants one wheel spin once at least DailyBonusMinuteDuration minutes of local time have passed
 * since the user's LastCollection, and no spin before that.
 */
using System.Collections.Generic;
using System;

using Engine.Config;

namespace Engine.Machine
{
    public class LobbyDailyBonusWheelMachine : LobbyWheelMachine
    {
        public LobbyDailyBonusWheelMachine(List<WheelReward> rewards, List<WheelRewardPayout> payouts, List<BundleDescription> bundles, User user) : base(rewards, payouts, bundles, user) { }

        public override int NumberOfSpins
        {
            get
            {
                return DateTime.Now - User.LastCollection >= TimeSpan.FromMinutes(User.DailyBonusMinuteDuration) ? 1 : 0;
            }
        }

        /// <summary>
        /// Using the spin sets LastCollection to now, so NumberOfSpins returns 0 until the duration
        /// passes again. With 1440 minutes and a collection 23 hours ago, it is still 0.
        /// </summary>
        override protected void DeductSpin()
        {
            User.LastCollection = DateTime.Now;
        }
    }
}
