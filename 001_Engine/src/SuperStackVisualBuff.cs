/*
 * Names one reel by index and the symbol stacked on it. It derives from Buff directly, not from
 * the layout-adjustment buffs, and carries no row coordinate. Both values are unchecked, and
 * StackedSymbol is null until set.
 */
namespace Engine
{
    public class SuperStackVisualBuff : Buff
    {
        private int reelIndexField;
        private Symbol stackedSymbolField;
        public SuperStackVisualBuff()
        {
        }
        public int ReelIndex
        {
            get
            {
                return this.reelIndexField;
            }
            set
            {
                this.reelIndexField = value;
            }
        }
        public Symbol StackedSymbol
        {
            get
            {
                return this.stackedSymbolField;
            }
            set
            {
                this.stackedSymbolField = value;
            }
        }
    }
}
