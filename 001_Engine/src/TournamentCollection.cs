/*
 * Groups tournaments in a dictionary keyed by string, alongside the user's player, a list of
 * standings, a played count and an integer stats list. The constructor creates every collection,
 * so UserPlayer is the only reference left null.
 */
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Represents a series of tournaments that a player can enter.
    /// </summary>
    public class TournamentCollection
    {
        // collection of tournaments keyed by guid
        Dictionary<string, Tournament> tournaments;
        // the user's player
        TournamentPlayer userPlayer;
        // tournament history
        List<TournamentStanding> history;
        // tournaments played
        int tournamentsPlayed;
        //stats list
        List<int> stats;

        /// <summary>
        /// Stats starts as exactly five zeros, so indexes 0 through 4 are valid until the list is
        /// replaced through its setter.
        /// </summary>
        public TournamentCollection()
        {
            Tournaments = new Dictionary<string, Tournament>();
            History = new List<TournamentStanding>();
            Stats = new List<int>() { 0, 0, 0, 0, 0 };
        }
        /// <summary>
        /// Setting a new dictionary only swaps the reference; anyone holding the old one keeps
        /// seeing the old contents.
        /// </summary>
        public Dictionary<string, Tournament> Tournaments
        {
            get { return tournaments; }
            set { tournaments = value; }
        }
        public TournamentPlayer UserPlayer
        {
            get { return userPlayer; }
            set { userPlayer = value; }
        }
        public List<TournamentStanding> History
        {
            get { return history; }
            set { history = value; }
        }
        public int TournamentsPlayed
        {
            get { return tournamentsPlayed; }
            set { tournamentsPlayed = value; }
        }
        public List<int> Stats
        {
            get { return stats; }
            set { stats = value; }
        }
    }
}
