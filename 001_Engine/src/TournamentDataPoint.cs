using System;

namespace Engine
{
    /// <summary>
    /// Represents a unit of time in a given tournament session. Is used to project scores for 
    /// simulated players. 
    /// </summary>
    public class TournamentDataPoint
    {
        TimeSpan time;
        double startScore;
        double endScore;

        public TournamentDataPoint()
        { }
        public TimeSpan Time
        {
            get { return time; }
            set { time = value; }
        }
        public double StartScore
        {
            get { return startScore; }
            set { startScore = value; }
        }
        public double EndScore
        {
            get { return endScore; }
            set { endScore = value; }
        }
    }
}
