/*
 * Holds a symbol with a base weight, a lucky weight and further position and shift fields. It
 * turns a luck factor into the single effective weight that the reel layouts sum.
 */
using System;

namespace Engine
{
    public class WeightedSymbol
    {
        private Symbol _symbol;

        public Symbol Symbol
        {
            get { return _symbol; }
            set { _symbol = value; }
        }

        private int _baseWeight;

        public int BaseWeight
        {
            get { return _baseWeight; }
            set { _baseWeight = value; }
        }

        private int _luckyWeight;

        public int LuckyWeight
        {
            get { return _luckyWeight; }
            set { _luckyWeight = value; }
        }

        private int _subpiecePosition;

        public int SubPiecePosition
        {
            get { return _subpiecePosition; }
            set { _subpiecePosition = value; }
        }

        private int _totalPieces;

        public int TotalPieces
        {
            get { return _totalPieces; }
            set { _totalPieces = value; }
        }

        private string _shiftType;

        public string ShiftType
        {
            get { return _shiftType; }
            set { _shiftType = value; }
        }
	

        /// <summary>
        /// Interpolates linearly: luck 0 gives BaseWeight, luck 1 gives LuckyWeight, and values
        /// outside that range extrapolate. Base 10, lucky 20 and luck 0.25 give 12.5, which
        /// Convert.ToInt32 rounds to the even value 12.
        /// </summary>
        public int GetWeight(double luckFactor)
        {
            return Convert.ToInt32(((double)this.BaseWeight + ((double)(this.LuckyWeight - this.BaseWeight) * luckFactor)));
        }

    }
}
