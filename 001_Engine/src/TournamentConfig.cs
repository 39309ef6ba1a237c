/*
 * Holds tournament settings under a string id: an integer time, a target score scalar, a take, and
 * reward percentages for first, second and third place and for the top twenty and top fifty. Every
 * value is stored exactly as given through a get/set property, with no range or consistency
 * checks.
 */
namespace Engine
{
    public class TournamentConfig
    {
        string id;
        int time;
        double targetScoreScalar;
        double take;
        double percentRewardFirstPlace;
        double percentRewardSecondPlace;
        double percentRewardThirdPlace;
        double percentRewardTopTwenty;
        double percentRewardTopFifty;

        /// <summary>
        /// Leaves Id null and every numeric setting zero until a caller assigns them.
        /// </summary>
        public TournamentConfig()
        { }
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public int Time
        {
            get { return time; }
            set { time = value; }
        }
        public double TargetScoreScalar
        {
            get { return targetScoreScalar; }
            set { targetScoreScalar = value; }
        }
        public double Take
        {
            get { return take; }
            set { take = value; }
        }
        /// <summary>
        /// The five percentage fields are independent doubles; nothing here ties them to a total or
        /// keeps them within 0 to 100.
        /// </summary>
        public double PercentRewardFirstPlace
        {
            get { return percentRewardFirstPlace; }
            set { percentRewardFirstPlace = value; }
        }
        public double PercentRewardSecondPlace
        {
            get { return percentRewardSecondPlace; }
            set { percentRewardSecondPlace = value; }
        }
        public double PercentRewardThirdPlace
        {
            get { return percentRewardThirdPlace; }
            set { percentRewardThirdPlace = value; }
        }
        public double PercentRewardTopTwenty
        {
            get { return percentRewardTopTwenty; }
            set { percentRewardTopTwenty = value; }
        }
        public double PercentRewardTopFifty
        {
            get { return percentRewardTopFifty; }
            set { percentRewardTopFifty = value; }
        }
    }
}
