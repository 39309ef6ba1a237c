/*
 * Records one result as an integer place and prize, a game name and a date, each a plain get/set
 * property.
 */
using System;

namespace Engine
{
    public class TournamentStanding
    {
        // place
        int place;
        // prize
        int prize;
        // game name
        string game;
        // date of tournament
        DateTime date;

        /// <summary>
        /// Defaults are place and prize 0, a null game and DateTime.MinValue as the date.
        /// </summary>
        public TournamentStanding()
        { }
        public int Place
        {
            get { return place; }
            set { place = value; }
        }
        public int Prize
        {
            get { return prize; }
            set { prize = value; }
        }
        public string Game
        {
            get { return game; }
            set { game = value; }
        }
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
    }
}
