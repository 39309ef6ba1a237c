/*
 * Pairs a VIP level number with the points value associated with it.
 */
namespace Engine.Config
{
    public class VIPPointsConfig
    {
        int _level;
        double _points;

        public VIPPointsConfig() { }

        public int Level { get { return _level; } set { _level = value; } }
        public double Points { get { return _points; } set { _points = value; } }
    }
}
