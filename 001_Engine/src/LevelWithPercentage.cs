/*
 * Pairs a Level with a float Percent. Level is null and Percent is 0 until set, and nothing here
 * limits Percent's range.
 */
namespace Engine
{
    public class LevelWithPercentage
    {
        private Level _level;
        private float _percent;

        public LevelWithPercentage()
        {
        }

        public Level Level
        {
            get => _level;

            set => _level = value;
        }

        public float Percent
        {
            get => _percent;

            set => _percent = value;
        }
    }
}
