/*
 * Plain record of one friend entry. It holds identity and name fields, gender, an install flag,
 * optional times of the last gift and last invite, an install bounty string, and flags showing
 * whether the invite and install bounties were collected.
 */
using System;

namespace Engine
{
    public class FBFriend
    {
        string id;
        string name;
        string firstName;
        string lastName;
        string gender;
        bool installed;
        /// <summary>
        /// Nullable, so a missing gift or invite time is distinct from any real DateTime. Both
        /// start as null.
        /// </summary>
        DateTime? lastGift;
        DateTime? lastInvite;
        string installBounty;
        bool inviteCollected;
        bool installCollected;
        
        public FBFriend()
        {
        }
        
        public string ID { get { return id; } set { id = value; } }
        public string Name { get { return name; } set { name = value; } }
        public string FirstName { get { return firstName; } set { firstName = value; } }
        public string LastName { get { return lastName; } set { lastName = value; } }
        public string Gender { get { return gender; } set { gender = value; } }
        public bool Installed { get { return installed; } set { installed = value; } }
        public DateTime? LastGift { get { return lastGift; } set { lastGift = value; } }
        public DateTime? LastInvite { get { return lastInvite; } set { lastInvite = value; } }
        public string InstallBounty { get { return installBounty; } set { installBounty = value; } }
        /// <summary>
        /// Property names differ from their fields: CollectedInviteBounty wraps inviteCollected and
        /// CollectedInstallBounty wraps installCollected.
        /// </summary>
        public bool CollectedInviteBounty { get { return inviteCollected; } set { inviteCollected = value; } }
        public bool CollectedInstallBounty { get { return installCollected; } set { installCollected = value; } }
    }
}
