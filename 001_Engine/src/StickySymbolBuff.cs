/*
 * A layout-adjustment buff that pins one symbol to a grid cell given by X and Y.
 * SuperStackSymbolBuff, SuperSymbolReplaceBuff and SyncHiddenSymbolBuff derive from it without
 * adding fields.
 */
namespace Engine
{
    public class StickySymbolBuff : ResultLayoutAdjustmentBuff
    {
        private Symbol stuckSymbolField;
        /// <summary>
        /// Column and row of the pinned cell. No range check is done here, so they must be kept
        /// inside the grid.
        /// </summary>
        private int xField;
        private int yField;
        public StickySymbolBuff()
        {
        }
        public Symbol StuckSymbol
        {
            get
            {
                return this.stuckSymbolField;
            }
            set
            {
                this.stuckSymbolField = value;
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
    }
}
