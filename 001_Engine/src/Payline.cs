/*
 * Represents a payline as a boolean mask over the machine grid, with an outer list per reel and an
 * inner list per row. It reads the symbols the line covers from a symbol grid laid out the same
 * way. The constructor sizes the mask with every cell false, and callers set the cells that belong
 * to the line. GetMaskedLine then returns the selected symbols with their positions, tagged with
 * this payline.
 */
namespace Engine
{
    public class Payline
    {
        /// <summary>
        /// For example, Payline(5, 3) builds five reels of three false cells. The whole mask can
        /// also be swapped through the Mask setter.
        /// </summary>
        public Payline(int columns, int rows)
        {
            Mask = new MachineMask();
            for (int c = 0; c < columns; c++)
            {
                ReelMask reel = new ReelMask();
                for (int r = 0; r < rows; r++)
                {
                    reel.Add(false);
                }
                Mask.Add(reel);
            }
        }

        MachineMask mask;
        public MachineMask Mask
        {
            get
            {
                return mask;
            }
            set
            {
                mask = value;
            }
        }

        /// <summary>
        /// Takes at most one symbol per reel: the first true cell in each reel, scanning from row
        /// 0, is added, and the break skips any later true cells in that reel. x holds the reel
        /// index and y the row index. A mask with row 1 set on five reels yields five symbols, each
        /// with y = 1. A reel with no true cell adds nothing, so the result can be shorter than the
        /// reel count. layout must cover the mask in both dimensions.
        /// </summary>
        public PaylineSymbols GetMaskedLine(MachineSymbols layout)
        {
            PaylineSymbols result = new PaylineSymbols();
            result.Payline = this;

            for (int r = 0; r < this.Mask.Count; r++)
            {
                for (int c = 0; c < this.Mask[r].Count; c++)
                {
                    if (this.Mask[r][c])
                    {
                        result.Add(new SymbolWithPosition() { Symbol = layout[r][c], x = r, y = c });
                        break;
                    }
                }
            }

            return result;
        }
    }
}
