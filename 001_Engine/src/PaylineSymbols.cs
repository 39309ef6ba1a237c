/*
 * A list of positioned symbols that also records the Payline it came from; Payline.GetMaskedLine
 * sets that reference when it builds one.
 */
using System.Collections.Generic;

namespace Engine
{
    public class PaylineSymbols : List<SymbolWithPosition>
    {
        public PaylineSymbols()
        {
        }

        Payline payline;
        public Payline Payline
        {
            get
            {
                return payline;
            }
            set
            {
                payline = value;
            }
        }
    }
}
