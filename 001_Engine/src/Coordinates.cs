/*
 * Mutable pair of integer X and Y values, both zero after construction.
 */
namespace Engine
{
    public class Coordinates
    {
        int x;
        int y;

        public Coordinates()
        {
        }

        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
    }
}
