/*
 * A win made of a list of matched grid points, with no payline.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WinningScatter : Winning
    {
        private List<Point2> _matches;

        public List<Point2> Matches
        {
            get { return _matches; }
            set { _matches = value; }
        }
    }
}
