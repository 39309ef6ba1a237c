/*
 * Runs a lobby prize wheel for one user. Spin first checks that the user has spins and that a
 * payout table exists for their level, then takes one spin. It picks a reward either from a
 * scripted first-time sequence in GameConfig.WheelFTUE or by a weighted roll over WheelRewards.
 * The reward type is looked up in the level's payout map and added to the user's credits,
 * experience or spin resource; for a bonus game, a machine bundle is chosen and either unlocked or
 * turned into credits. Spin counts and other tallies live as named resources on the User, so every
 * call reads and writes that shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Config;
using Engine.Machine;


namespace Engine.Machine
{
	public class LobbyWheelMachine
	{
		public static readonly string SpinAmountKey = "PrizeWheelSpins";
		public static readonly string TimesSpunKey = "TimesPrizeWheelSpun";
		public static readonly string TimesPlayedBonusGameKey = "TimesPlayedBonusGame";

		public List<WheelReward> WheelRewards { get; private set; }
		public List<WheelRewardPayout> WheelPayouts { get; private set; }
		public List<BundleDescription> Bundles { get; private set; }

		protected User User { get; set; }
		private Random Rand { get; set; }
		/// <summary>
		/// Total of every reward's Chance, computed once in the constructor; RollForReward scales
		/// its random draw by it, so later edits to the WheelRewards list are not reflected in it.
		/// </summary>
		private double WeightSum { get; set; }

		public LobbyWheelMachine(List<WheelReward> rewards, List<WheelRewardPayout> payouts, List<BundleDescription> bundles, User user)
		{
			User = user;

			WheelPayouts = payouts;
			WheelRewards = rewards;
			Bundles = bundles ?? new List<BundleDescription>();
			Rand = new Random();

			foreach (WheelReward wr in WheelRewards)
			{
				WeightSum += wr.Chance;
			}
		}

		public virtual int NumberOfSpins {
			get { return GetNumberOfSpins( User ); }
		}

		public bool CanSpin()
		{
			return NumberOfSpins > 0;
		}

		/// <summary>
		/// Returns a map of the prize and the value of that prize
		/// </summary>
		/// <returns></returns>
		public Dictionary<WheelRewardType, double> GetPayoutMap()
		{
			// Only the entry whose Level matches the user's current level number counts; with
			// none, null is returned and Spin refuses to run.
			WheelRewardPayout payout = WheelPayouts.FirstOrDefault( p => p.Level == User.Level.LevelNum );

			if ( payout == null ) { return null; }

			return payout.RewardMap;
		}

		public LobbyWheelResult Spin()
		{
			if ( !CanSpin() ) { return null; }

			// Checked before DeductSpin so a user whose level has no payout row keeps their spin.
			if ( GetPayoutMap() == null ) { return null; }

			WheelReward	wheelReward = null;

			DeductSpin();

			User.UpdateResource( new Resource { Name = TimesSpunKey, Count = 1 } );

			if ( GameConfig.Instance.WheelFTUE != null )
			{
				// Have we times-spun-to-win something?
				int	nTimesSpun = (int) User.GetResource( TimesSpunKey ).Count;

				foreach ( WheelFTUEConfig ftueConfig in GameConfig.Instance.WheelFTUE )
				{
					// The count is read after this spin's increment, so an Attempt of 1 matches
					// the first recorded spin. The first matching config wins, and Enum.Parse
					// throws if Result is not a WheelRewardType name. If no reward of that type
					// exists, wheelReward stays null and the random roll below is used.
					if ( ftueConfig.Type == WheelFTUEType.Wheel && ftueConfig.Attempt == nTimesSpun )
					{
						WheelRewardType	rewardType = (WheelRewardType) Enum.Parse( typeof(WheelRewardType), ftueConfig.Result );
						wheelReward = WheelRewards.FirstOrDefault( r => r.RewardType == rewardType );
						break;
					}
				}
			}

			if ( wheelReward == null )
			{
				wheelReward = RollForReward();
			}

			Dictionary<WheelRewardType, double >	payoutMap = GetPayoutMap();

			LobbyWheelResult result = new LobbyWheelResult { WheelReward = wheelReward };

			switch ( wheelReward.RewardType )
			{
				case WheelRewardType.SmallCredit:
				case WheelRewardType.MediumCredit:
				case WheelRewardType.LargeCredit:
				case WheelRewardType.MassiveCredit:
					// Each reward type reached here must have an entry in the level's payout map,
					// or the dictionary lookup throws.
					result.CreditGain = payoutMap[ wheelReward.RewardType ];
					User.Credits += result.CreditGain;
					break;

				case WheelRewardType.PlayerXP:
					result.PlayerXPGain = payoutMap[ wheelReward.RewardType ];
					User.Exp += result.PlayerXPGain;
					break;

				case WheelRewardType.FreeSpin:
					result.FreeSpinGain = payoutMap[ wheelReward.RewardType ];
					User.UpdateResource( new Resource { Name = SpinAmountKey, Count = result.FreeSpinGain } );
					break;

				case WheelRewardType.BonusGame:
				{
					// Incremented before the FTUE check below, so that check compares Attempt
					// against a count that includes this bonus game.
					User.UpdateResource( new Resource { Name = TimesPlayedBonusGameKey, Count = 1 } );

					BundleDescription	targetBundle = null;

					// Look for an FTUE config unless we have already played bonus games for them all
					if ( GameConfig.Instance.WheelFTUE != null )
					{
						int nTimesPlayed = (int) User.GetResource( TimesPlayedBonusGameKey ).Count;

						foreach ( WheelFTUEConfig ftueConfig in GameConfig.Instance.WheelFTUE )
						{
							if ( ftueConfig.Type == WheelFTUEType.BonusGame && nTimesPlayed == ftueConfig.Attempt )
							{
								targetBundle = Bundles.FirstOrDefault( b => b.Name == ftueConfig.Result );
								break;
							}
						}
					}

					// Pick one random machine from each lobby
					List<BundleDescription> bundlesPossible = new List<BundleDescription>();
					// Tiers are scanned from 1 upward and the scan stops at the first lobby with
					// no bundles, so a gap hides every higher lobby; at most nine candidates are
					// gathered.
					for ( int tier = 1; tier < 10; tier++ )
					{
						BundleDescription [] bundles = Bundles.Where( b => b.Lobby == tier ).ToArray();
						if ( bundles.Length == 0 ) { break; }
						int i = Rand.Next( 0, bundles.Length );
						bundlesPossible.Add( bundles[i] );
					}

					if ( targetBundle == null && bundlesPossible.Count > 0 )
					{
						// Attempt to pull a random machine, weighted by lobby
						int rand = Rand.Next( 0, 100 );
						int rarity = 1;
						// rand is 0 to 99: 90-99 (10%) picks lobby 3, 70-89 (20%) lobby 2, and
						// 0-69 (70%) lobby 1; if no candidate has that lobby, the first candidate
						// is taken.
						if ( rand >= 90 )
						{
							rarity = 3;
						}
						else if ( rand >= 70 )
						{
							rarity = 2;
						}
						else
						{
							rarity = 1;
						}
						targetBundle = bundlesPossible.FirstOrDefault( b => b.Lobby == rarity ) ?? bundlesPossible[0];
					}
					else if ( targetBundle != null )
					{
						// A scripted bundle is added to the candidates if it was not drawn, so
						// PossibleBundles always contains the awarded one.
						if ( !bundlesPossible.Contains( targetBundle ) ) { bundlesPossible.Add( targetBundle ); }
					}

					result.AwardedBundle = targetBundle;
					result.PossibleBundles = bundlesPossible.ToArray();

					// With no bundles configured nothing is awarded, though the bonus-game counter
					// was already bumped.
					if ( targetBundle == null ) { return result; }

					// If we already have this machine, give credits based on its lobby instead
					if ( GameConfig.GetMachineXP( targetBundle, User ) == 0 )
					{
						string machineXpKey = GameConfig.GetMachineXPResourceKey( targetBundle );
						User.UpdateResource( new Resource { Name = machineXpKey, Count = 1 } );
						result.isNewMachine = true;
					}
					else
					{
						double creditsAwarded = 20000;
						// Lobby 1 pays 20000, 2 pays 40000, 3 pays 75000; any other lobby keeps
						// the 20000 default.
						switch ( targetBundle.Lobby )
						{
							case 1:
								creditsAwarded = 20000;
								break;
							case 2:
								creditsAwarded = 40000;
								break;
							case 3:
								creditsAwarded = 75000;
								break;
						}
						User.Credits += creditsAwarded;
						result.CreditGain += creditsAwarded;
					}
				}
				break;
			}

			return result;
		}

		#region Helpers

		/// <summary>
		/// Virtual so a subclass can change how a spin is paid for; Spin calls it once per
		/// successful spin.
		/// </summary>
		protected virtual void DeductSpin()
		{
			User.UpdateResource( new Resource { Name = SpinAmountKey, Count = -1 } );
		}

		private WheelReward RollForReward()
		{
			// Cumulative pick: with Chances 5, 3, 2 (WeightSum 10) a draw of 6.2 skips the first
			// (6.2 is not below 5) and lands in the second (6.2 < 8).
			double choice = Rand.NextDouble() * WeightSum;

			double ChoiceIndex = 0;

			WheelReward wheelReward = null;

			foreach ( WheelReward r in WheelRewards )
			{
				if ( choice < ChoiceIndex + r.Chance )
				{
					wheelReward = r;
					break;
				}
				ChoiceIndex += r.Chance;
			}

			return wheelReward;
		}

		#endregion

		public static int GetNumberOfSpins( User user )
		{
			return (int) user.GetResource( SpinAmountKey ).Count;
		}
	}
}
