/*
 * Names a machine and carries its list of Bet entries, which stays null until assigned.
 */
using System.Collections.Generic;

namespace Engine.Config
{
    public class MachineBet
    {
        string _name;
        List<Bet> _bets;

        public MachineBet() { }

        public string Name { get { return _name; } set { _name = value; } }
        public List<Bet> Bets { get { return _bets; } set { _bets = value; } }
    }
}
