/*
 * Holds the state of one tournament as a plain mutable record: start time and length, the
 * opponents, a list of the user's data points, and the user's running score, bet total, spin
 * count, starting level and reward pool. Every member is a field behind a get/set property with no
 * checks or logic, so callers keep all values consistent with each other.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class Tournament
    {
        DateTime startTime;
        TimeSpan duration;
        /// <summary>
        /// Null until a caller assigns a list; the property hands out this same list, so edits made
        /// through it change the tournament.
        /// </summary>
        List<TournamentEntrant> opponents;
        List<TournamentDataPoint> userRecording;
        double userCurrentScore;
        int userLevelAtTournamentStart;
        double currentRewardPool;
        double userTotalBet;
        bool hasWonOneSpin;
        int userSpinCount;

        /// <summary>
        /// Leaves every field at its default: DateTime.MinValue start, zero duration, scores and
        /// counts, false HasWonOneSpin, and both lists null.
        /// </summary>
        public Tournament()
        { }
        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }
        public TimeSpan Duration
        {
            get { return duration; }
            set { duration = value; }
        }
        public List<TournamentEntrant> Opponents
        {
            get { return opponents; }
            set { opponents = value; }
        }
        public List<TournamentDataPoint> UserRecording
        {
            get { return userRecording; }
            set { userRecording = value; }
        }
        public double UserCurrentScore
        {
            get { return userCurrentScore; }
            set { userCurrentScore = value; }
        }
        public int UserLevelAtTournamentStart
        {
            get { return userLevelAtTournamentStart; }
            set { userLevelAtTournamentStart = value; }
        }
        public double CurrentRewardPool
        {
            get { return currentRewardPool; }
            set { currentRewardPool = value; }
        }
        public double UserTotalBet
        {
            get { return userTotalBet; }
            set { userTotalBet = value; }
        }
        public bool HasWonOneSpin
        {
            get { return hasWonOneSpin; }
            set { hasWonOneSpin = value; }
        }
        public int UserSpinCount
        {
            get { return userSpinCount; }
            set { userSpinCount = value; }
        }
    }
}
