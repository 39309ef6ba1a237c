/*
 * Pairs a player with a list of data points and a current score for one participant, all as plain
 * get/set properties.
 */
using System.Collections.Generic;

namespace Engine
{
    public class TournamentEntrant
    {
        TournamentPlayer player;
        List<TournamentDataPoint> recording;
        double currentScore;

        /// <summary>
        /// Player and Recording start null and CurrentScore zero.
        /// </summary>
        public TournamentEntrant()
        { }
        public TournamentPlayer Player
        {
            get { return player; }
            set { player = value; }
        }
        public List<TournamentDataPoint> Recording
        {
            get { return recording; }
            set { recording = value; }
        }
        public double CurrentScore
        {
            get { return currentScore; }
            set { currentScore = value; }
        }
    }
}
