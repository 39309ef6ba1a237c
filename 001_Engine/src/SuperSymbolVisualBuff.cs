/*
 * Describes one oversized symbol block on the grid: its X and Y cell, its side length, the symbol
 * drawn and the symbol it stands for. It also holds a teased-miss flag and a list of tease
 * offsets. SuperSymbolAnticipation finds an instance by TrueSymbol and reads its X and Size. No
 * field is validated or filled by default, so TeaseOffsets and both symbols start null.
 */
using System.Collections.Generic;
namespace Engine
{
    public class SuperSymbolVisualBuff : Buff
    {
        private bool isTeasedMissField;
        private int xField;
        private int yField;
        /// <summary>
        /// Compared against the anticipation's expected count, so a size of 2 will not satisfy an
        /// anticipation expecting the default 3.
        /// </summary>
        private int sizeField;
        private Symbol superSymbolField;
        /// <summary>
        /// Matched by reference in SuperSymbolAnticipation.IsAnticipated, so it must be the same
        /// Symbol object as the anticipation's Symbol, not a copy with the same name.
        /// </summary>
        private Symbol trueSymbolField;
        private List<int> teaseOffsetsField;
        public SuperSymbolVisualBuff()
        {
        }
        public bool IsTeasedMiss
        {
            get
            {
                return this.isTeasedMissField;
            }
            set
            {
                this.isTeasedMissField = value;
            }
        }
        public int X
        {
            get
            {
                return this.xField;
            }
            set
            {
                this.xField = value;
            }
        }
        public int Y
        {
            get
            {
                return this.yField;
            }
            set
            {
                this.yField = value;
            }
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
        public Symbol SuperSymbol
        {
            get
            {
                return this.superSymbolField;
            }
            set
            {
                this.superSymbolField = value;
            }
        }
        public Symbol TrueSymbol
        {
            get
            {
                return this.trueSymbolField;
            }
            set
            {
                this.trueSymbolField = value;
            }
        }
        public List<int> TeaseOffsets
        {
            get
            {
                return this.teaseOffsetsField;
            }
            set
            {
                this.teaseOffsetsField = value;
            }
        }
    }
}
