/*
 * Loads the settings for one size of oversized symbol from a spreadsheet. It also provides helpers
 * that name such symbols and test whether two square blocks overlap. The constructor reads five
 * consecutive rows: the size is parsed from the first cell of the current row. Hit rate,
 * teased-miss rate and the two tease spacings then come from column 1 of the next four rows.
 * ReelWeights and SymbolWeights are not loaded there and stay null until assigned.
 */
using System;
using System.Data;
using Excel;
using System.Text.RegularExpressions;
namespace Engine
{
    public class SuperSymbol
    {
        private int sizeField;
        private float hitRateField;
        private float teasedMissRateField;
        private int teaseMinSpacingField;
        private int teaseMaxSpacingField;
        private WeightedMachineLayout reelWeightsField;
        private WeightedMachineLayout symbolWeightsField;
        /// <summary>
        /// Expects the reader to be positioned on the row whose first cell holds the size; a cell
        /// reading "Super 3x3" yields 3, the first run of digits. The reader advances four rows and
        /// is left on the max-spacing row. A cell with no digits makes int.Parse throw a
        /// FormatException.
        /// </summary>
        public SuperSymbol(IExcelDataReader excelReader)
        {
            string nameColumn = excelReader.GetString(0);
            this.Size = int.Parse(Regex.Match(nameColumn, "\\d+").Value);
            // Only 2x2 and 3x3 blocks are supported, so any other size, such as 4, stops loading
            // with an exception.
            if (Size != 2 && Size != 3)
            {
                throw new Exception("Invalid SuperSymbol size: " + this.Size);
            }
            excelReader.Read();
            this.HitRate = excelReader.GetFloat(1);
            excelReader.Read();
            this.TeasedMissRate = excelReader.GetFloat(1);
            excelReader.Read();
            this.TeaseMinSpacing = excelReader.GetInt32(1);
            excelReader.Read();
            this.TeaseMaxSpacing = excelReader.GetInt32(1);
        }
        public int Size
        {
            get
            {
                return this.sizeField;
            }
            set
            {
                this.sizeField = value;
            }
        }
        public float HitRate
        {
            get
            {
                return this.hitRateField;
            }
            set
            {
                this.hitRateField = value;
            }
        }
        public float TeasedMissRate
        {
            get
            {
                return this.teasedMissRateField;
            }
            set
            {
                this.teasedMissRateField = value;
            }
        }
        public int TeaseMinSpacing
        {
            get
            {
                return this.teaseMinSpacingField;
            }
            set
            {
                this.teaseMinSpacingField = value;
            }
        }
        public int TeaseMaxSpacing
        {
            get
            {
                return this.teaseMaxSpacingField;
            }
            set
            {
                this.teaseMaxSpacingField = value;
            }
        }
        public WeightedMachineLayout ReelWeights
        {
            get
            {
                return this.reelWeightsField;
            }
            set
            {
                this.reelWeightsField = value;
            }
        }
        public WeightedMachineLayout SymbolWeights
        {
            get
            {
                return this.symbolWeightsField;
            }
            set
            {
                this.symbolWeightsField = value;
            }
        }

        /// <summary>
        /// Wraps the base name with the prefix and size; for example, base "Cherry" with Size 3
        /// gives "Super_Cherry_3x3".
        /// </summary>
        public string GetSuperNameFor(string baseSymbolName) {
            return "Super_" + baseSymbolName + "_" + Size + "x" + Size;
        }

        /// <summary>
        /// Overlap test for two square blocks given by corner and side length, where edges that
        /// only touch do not count. A size-2 block at x 0 and another at x 2 give 0 &lt; 4, but 2
        /// &gt; 2 fails, so the result is false.
        /// </summary>
        public static bool CollidesWith(int ourSize, int ourX, int ourY, int otherSize, int otherX, int otherY)
        {
            return ourX < otherX + otherSize // Our left edge is to the left of their right edge.
                && ourX + ourSize > otherX // Our right edge is to the right of their left edge.
                && ourY < otherY + otherSize // Our top edge is above their bottom edge.
                && ourY + ourSize > otherY;  // Our bottom edge is below their top edge.
        }
    }
}
