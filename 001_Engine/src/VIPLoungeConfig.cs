/*
 * Plain settings record that pairs a machine name with an integer unlock tier; it has no loading
 * or checking logic.
 */
using Excel;
namespace Engine
{
    public class VIPLoungeConfig
    {
        public VIPLoungeConfig()
        {
        }

        private string _machineName;

        public string MachineName
        {
            get { return _machineName; }
            set { _machineName = value; }
        }

        private int _unlockTier;
        public int UnlockTier
        {
            get { return _unlockTier; }
            set { _unlockTier = value; }
        }

    }
}
