/*
 * A Buff subclass that only adds a settable reference to an Engine.Config.Achievement.
 */
namespace Engine
{
    public class AchievementCompleteBuff : Buff
    {
        private Engine.Config.Achievement achievement;
        
        public AchievementCompleteBuff()
        {
            
        }
        public Engine.Config.Achievement Achievement
        {
            get => achievement;
            set => achievement = value;
        }
    }
}
