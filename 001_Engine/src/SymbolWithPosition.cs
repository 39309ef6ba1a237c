/*
 * Pairs a symbol with grid coordinates named x and y, in lowercase, unlike the X and Y of the buff
 * classes. No bounds are checked, and Symbol is null until assigned.
 */
namespace Engine
{
    public class SymbolWithPosition
    {
        private Symbol symbolField;
        private int xField;
        private int yField;
        public SymbolWithPosition()
        {
        }
        public Symbol Symbol
        {
            get
            {
                return this.symbolField;
            }
            set
            {
                this.symbolField = value;
            }
        }
        public int x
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
        public int y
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
