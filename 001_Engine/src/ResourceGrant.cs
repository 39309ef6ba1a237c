/*
 * A grant winning type and its payout, which ignores bet, user and multiplier and returns
 * RewardType with the fixed Amount.
 */
namespace Engine
{
    public class ResourceGrant : Winning
    {
        public ResourceGrant() : base() { }
    }

    public class ResourceGrantPayout : Payout
    {
        public ResourceGrantPayout() : base() { }

        public override Resource GetScaledPayout(double bet, User user, double multiplier)
        {
            return new Resource
            {
                Name = RewardType,
                Count = Amount
            };
        }
    }
}
