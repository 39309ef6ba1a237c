/*
 * A paytable display row: type, image, text, an experiment name with a variant number, and a
 * symbol.
 */
namespace Engine
{
    public class PaytableEntry
    {
        public string Type;
        public string Image;
        public string Text;
        public string Experiment;
        public int Variant;
        public Symbol Symbol;
    }
}
