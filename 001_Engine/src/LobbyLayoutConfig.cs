/*
 * Describes one lobby page as a grid of machine names, CellsOnX wide and CellsOnY tall, stored row
 * by row in MachineName. It also works out how large the card starting in each column should be.
 */
using Excel;

using System;

namespace Engine
{
    public class LobbyLayoutConfig
    {
        private int _pageIndex;

        private string[] _machineName;

        public LobbyLayoutConfig()
        {
        }

        public static int CellsOnX = 4;
        public static int CellsOnY = 2;

        /// <summary>
        /// Computed once when the type initialises, so assigning CellsOnX or CellsOnY later leaves
        /// CellCount unchanged.
        /// </summary>
        public static int CellCount = CellsOnX * CellsOnY;

        public int PageIndex
        {
            get => _pageIndex;

            set => _pageIndex = value;
        }

        public string[] MachineName
        {
            get => _machineName;

            set => _machineName = value;
        }

        public string GetMachine(int x, int y)
        {
            if (_machineName == null) { return null; }
            if (x < 0 || x >= CellsOnX) { return null; }
            if (y < 0 || y >= CellsOnY) { return null; }
            // Cells are stored row-major, so cell (1, 1) on a 4-wide grid is index 5.
            int index = x + y * CellsOnX;
            if (index >= _machineName.Length) { return null; }
            return _machineName[index];
        }

        /// <summary>
        /// A name repeated both to the right and below marks a 2 by 2 Big card. A name repeated
        /// only below marks a Tall card, except that ComingSoon never becomes Tall. In the last
        /// column the right-hand cell is null, so Big cannot occur there.
        /// </summary>
        public CardSize GetSizeForColumn(int column)
        {
            string elem00 = GetMachine(column, 0);
            string elem10 = GetMachine(column + 1, 0);
            string elem01 = GetMachine(column, 1);

            if (string.IsNullOrEmpty(elem00))
            {
                return CardSize.Empty;
            }
            if (elem00 == elem10 && elem00 == elem01)
            {
                return CardSize.Big;
            }
            else if (elem00 == elem01 && elem00 != "ComingSoon")
            {
                return CardSize.Tall;
            }
            return CardSize.Single;
        }
    }
}
