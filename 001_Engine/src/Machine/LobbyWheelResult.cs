/*
 * Carries the outcome of one LobbyWheelMachine.Spin: the reward landed on, the credit, experience
 * and free-spin amounts granted, and for bonus games the candidate bundles, the one awarded and
 * whether it was newly unlocked.
 */
using Engine.Config;

namespace Engine.Machine
{
	public class LobbyWheelResult
	{
		private bool				newMachine;
		private BundleDescription[]	possibleBundles;
		private BundleDescription	awardedBundle;

		public WheelReward	WheelReward { get; set; }
		public double		CreditGain { get; set; }
		public double		PlayerXPGain { get; set; }
		public double		FreeSpinGain { get; set; }
		public bool			isNewMachine { set { newMachine = value; } }
		public BundleDescription[] PossibleBundles { set { possibleBundles = value; } }
		public BundleDescription AwardedBundle { set { awardedBundle = value; } }

		#region Constructors

		public LobbyWheelResult()
		{
		}

		#endregion
	}
}
