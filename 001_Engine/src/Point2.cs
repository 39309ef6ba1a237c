/*
 * Holds a pair of float coordinates behind the lowercase properties x and y, backed by the
 * capitalized fields X and Y. The parameterless constructor leaves both at 0; the other
 * constructor sets them through the properties.
 */
namespace Engine
{
    public class Point2
    {
        public Point2()
        {
        }

        public Point2(float newX, float newY)
        {
            x = newX;
            y = newY;
        }

        float X;
        public float x
        {
            get
            {
                return this.X;
            }
            set
            {
                this.X = value;
            }
        }

        float Y;
        public float y
        {
            get
            {
                return this.Y;
            }
            set
            {
                this.Y = value;
            }
        }
    }
}
