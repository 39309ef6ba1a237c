/*
 * Holds a high-roller entry's Id, FileName and CreditAmount as plain settable values and derives
 * an unlock key from the Id.
 */
namespace Engine
{
    public class HighRollerConfig
    {
        private string _id;
        private string _fileName;
        private long _creditAmount;

        public HighRollerConfig()
        {
        }

        public string Id
        {
            get => _id;

            set => _id = value;
        }

        public string FileName
        {
            get => _fileName;

            set => _fileName = value;
        }

        public long CreditAmount
        {
            get => _creditAmount;

            set => _creditAmount = value;
        }

        /// <summary>
        /// Appends Unlocked to Id, so an Id of Vip gives VipUnlocked; a null Id gives just
        /// Unlocked.
        /// </summary>
        public string GetUnlockKey()
        {
            return Id + "Unlocked";
        }
    }
}
