/*
 * Plain holder for a symbol, a block size and a reel index. Nothing here checks the values, so a
 * size outside 2 or 3, or a negative index, is stored as given. Symbol is null until assigned.
 */
namespace Engine
{
    public class SuperSymbolAnticipationResult
    {
        private Symbol symbolField;
        private int sizeField;
        private int reelIndexField;
        public SuperSymbolAnticipationResult()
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
    }
}
