/*
 * Runs once a spin has resolved. It adds the spin's credits to the autospin total, records
 * tournament spins, and handles player level-ups and high-roller unlocks. It then asks
 * BuildAnimations for an ordered animation queue. If the queue has entries, it moves to
 * PlayPostSpinAnimationGameState and locks the spin button for the queue's summed UI lock time.
 * Otherwise it saves the user and finalizes the spin. BuildAnimations also updates quest counters
 * and sale HUD state, and it carries a deferred machine level-up between spins in a static field.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Config;
using Engine.Machine;

public class AwardWinningsGameState : SlotsGameState
{
	/// <summary>
	/// Holds a machine level-up dialog postponed during autospin. It is static, so it outlives this
	/// state instance and is shown on the next spin outside autospin. It is only ever set for
	/// levels divisible by 5.
	/// </summary>
	private static MachineLevelUp QueuedMachineLevelUp;

	public AwardWinningsGameState()
		: base()
	{
		
	}

	public override void EnterState()
	{
		double winnings = LastSpin.AllWinnings().SumResource("Credits");
		AutoSpinSlotsStateMachine autoSpinSlotsStateMachine = this.StateMachine as AutoSpinSlotsStateMachine;
		if (autoSpinSlotsStateMachine != null)
		{
			// Accumulates the credits won over the whole autospin session.
			autoSpinSlotsStateMachine.TotalWinnings += winnings;
		}
		base.EnterState();
		float lockTime = 0f;
		bool lvlUp = false;
		HighRollerConfig highRollerConfig = null;
		// Tournament recording, level-up checks and high-roller unlocks run only outside autospin,
		// so during autospin lvlUp stays false and highRollerConfig stays null.
		if (!(this.StateMachine is AutoSpinSlotsStateMachine))
		{
			User user = UserManager.Instance.User;
			if (user.HasTournamentForMachine(base.SlotMachine.Config.Name) && user.HasTournamantStarted(base.SlotMachine.Config.Name) && !user.HasTournamantExpired(base.SlotMachine.Config.Name))
			{
				// The last argument flags a big win at winnings >= threshold * bet. With threshold
				// 10 and bet 100, exactly 1000 counts here, though BuildAnimations needs strictly
				// more than 1000 for BigWin.
				user.RecordSpin(base.SlotMachine.Config.Name, LastSpin.BetAmount, winnings, winnings >= base.SlotMachine.Config.BigWinThreshold * LastSpin.BetAmount);
			}
			lvlUp = User.CheckLevelUp(false);
			if (lvlUp)
			{
				StatsManager.Instance.EndTimedEvent("levelUp");
				StatsManager.Instance.LogEvent("levelUp", new Dictionary<string, object> { 
				{
					"level",
					User.Level.LevelNum.ToString()
				} }, true, 0L, true, 0.0, StatTarget.All);
				StatsManager.Instance.Milestone("level_" + User.Level.LevelNum);
				if (User.Level.CreditGrant > 0.0)
				{
					StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "levelUp", User.Level.CreditGrant);
				}
				if (User.LastBundleConfig.IsFullLobby())
				{
					// Levels are 1-based and the payout list is 0-based, so level 3 reads index 2.
					// Levels past the end of the list get no wheel spin reward.
					int levelIndex = User.Level.LevelNum - 1;
					if (levelIndex < GameConfig.Instance.WheelRewardPayouts.Count)
					{
						WheelRewardPayout wheelRewardPayout = GameConfig.Instance.WheelRewardPayouts[levelIndex];
						if (wheelRewardPayout.LevelUpSpinReward > 0.0)
						{
							UserManager.Instance.User.Stats.TrackWheelSpinInflow("playerLevelUp", wheelRewardPayout.LevelUpSpinReward);
							User.UpdateResource(new Resource
							{
								Name = LobbyWheelMachine.SpinAmountKey,
								Count = wheelRewardPayout.LevelUpSpinReward
							});
						}
					}
				}
				// Refreshes the displayed credits after the level-up processing above.
				base.GameLogic.UI.UpdateCredits(User.Credits, false);
			}
			foreach (HighRollerConfig rollerConfig in User.LastBundleConfig.HighRollerConfigs)
			{
				string unlockKey = rollerConfig.GetUnlockKey();
				// An unlock key already present in Resources marks the tier as unlocked, which
				// also keeps Resources.Add from receiving a duplicate key. If several tiers unlock
				// at once, only the last in list order is kept for the unlock animation.
				if (!User.Resources.ContainsKey(unlockKey) && User.Credits >= rollerConfig.CreditAmount)
				{
					Debug.Log("Unlocking HighRoller: " + rollerConfig.GetUnlockKey());
					User.Resources.Add(unlockKey, new Resource
					{
						Name = unlockKey,
						Count = 1.0
					});
					highRollerConfig = rollerConfig;
				}
			}
		}
		List<SlotAnimation> animations = this.BuildAnimations(lvlUp, highRollerConfig);
		if (animations.Count > 0)
		{
			// Only MegaWin and EpicWin count here. Plain BigWin and FiveOfAKind do not trigger the
			// FTUE big-win stat.
			bool hasBigWin = !(animations.Find((SlotAnimation a) => a is AllWinningLinesAnimations && ((a as AllWinningLinesAnimations).BigWin == BigWinType.MegaWin || (a as AllWinningLinesAnimations).BigWin == BigWinType.EpicWin)) == null);
			if (hasBigWin)
			{
				StatsManager.Instance.FTUEBigWin();
			}
			base.StateMachine.TransitionTo(new PlayPostSpinAnimationGameState(animations));
			foreach (SlotAnimation slotAnimation in animations)
			{
				// The button stays locked for the total UILockTime of every queued animation. For
				// example, 1.5s plus 2s gives 3.5s.
				lockTime += slotAnimation.UILockTime;
			}
			base.GameLogic.LockSpinButton(lockTime);
			if (!(this.StateMachine is AutoSpinSlotsStateMachine))
			{
				StatsManager.Instance.AppendHeartbeatStatsData("Inflow", base.SlotMachine.Config.Name, LastSpin.AllWinnings().SumResource("Credits"));
			}
		}
		else
		{
			this.View.SaveUser();
			base.StateMachine.TransitionTo(new FinalizeSpinGameState(false));
		}
	}

	/// <summary>
	/// Returns animations in playback order. It also mutates state: quest resources, HighRoller
	/// tier stats, the sticky buff Animated flags, the sale HUD button, the post-bonus ad flag and
	/// QueuedMachineLevelUp.
	/// </summary>
	public List<SlotAnimation> BuildAnimations(bool levelUp, HighRollerConfig highRollerUnlock)
	{
		List<SlotAnimation> animations = new List<SlotAnimation>();
		animations.Add(new WaitForBlockingDialog());
		bool hasShift = false;
		// A single nonzero reel shift is enough to pick the shifting animation.
		foreach (int shift in LastSpin.Result.PositionShifts)
		{
			if (shift != 0)
			{
				hasShift = true;
				break;
			}
		}
		if (hasShift)
		{
			animations.Add(new ShiftReelsAnimation(LastSpin.Result.PositionShifts));
		}
		else
		{
			animations.Add(new NoShiftReelsAnimation());
		}
		// Only the first exp animation should drive the exp bar. The conditional grant does not
		// clear the flag, so the first scatter also gets TriggerExpBar true.
		bool triggerExpBar = true;
		Winning conditionalExp = LastSpin.Result.Winnings.FirstOrDefault((Winning w) => w is ConditionalGrantResult && w.Payout.RewardType == "Exp");
		if (conditionalExp != null)
		{
			animations.Add(new BonusFragmentGrantExpAnimation
			{
				Winning = conditionalExp,
				Count = conditionalExp.Payout.GetScaledPayout(LastSpin.BetAmount, User, 1.0).Count,
				FromBetAmount = LastSpin.BetAmount,
				TriggerExpBar = triggerExpBar
			});
		}
		bool hasWin = false;
		// Scatters already marked DoubleExpAdded are left out.
		List<Winning> expScatters = LastSpin.Result.Winnings.FindAll((Winning w) => w is WinningIndependantScatter && w.Payout.RewardType == "Exp" && !(w as WinningIndependantScatter).DoubleExpAdded);
		double spinExp = LastSpin.Result.SpinExp;
		foreach (Winning expScatter in expScatters)
		{
			animations.Add(new ExpGrantAnimation
			{
				Item = expScatter as WinningIndependantScatter,
				Count = expScatter.Payout.GetScaledPayout(LastSpin.BetAmount, User, 1.0).Count,
				TriggerExpBar = triggerExpBar,
				DoubleExp = false,
				FromBetAmount = LastSpin.BetAmount
			});
			triggerExpBar = false;
			// spinExp is the spin's base SpinExp plus each scaled scatter's exp, and it is
			// reported as Single_Spin_Diamonds. Conditional exp grants are not added.
			spinExp += expScatter.Payout.GetScaledPayout(LastSpin.BetAmount, User, 1.0).Count;
		}
		if (levelUp)
		{
			List<Bet> betsForLevel = base.SlotMachine.GetBetsForLevel(User.Level.LevelNum);
			double newBet = 0.0;
			// A bet whose MinLevel equals the new level is newly unlocked. Reaching level 10 with
			// a bet of MinLevel 10 reports that bet's amount; otherwise NewBet stays 0.
			bool hasNewBet = betsForLevel.Find((Bet b) => b.MinLevel == User.Level.LevelNum) != null;
			if (hasNewBet)
			{
				Bet bet = betsForLevel.Find((Bet b) => b.MinLevel == User.Level.LevelNum);
				newBet = bet.BetAmount;
			}
			animations.Add(new ShowLevelUpDialogAnimation
			{
				Level = User.Level,
				HasNewBet = hasNewBet,
				NewBet = newBet
			});
			Sale activeSale = SaleManager.Instance.ActiveSale;
			// The sale dialog is queued only when the new level equals the sale's minimum level
			// exactly.
			if (activeSale != null && activeSale.MinimumLevel == User.Level.LevelNum)
			{
				if (base.GameLogic.UI.SaleHUDButtonText != null)
				{
					// "{0:p0}" formats the discount as a whole percentage, so 0.25 shows as
					// roughly "25%" depending on culture.
					base.GameLogic.UI.SaleHUDButtonText.text = string.Format("{0:p0}\nOFF", activeSale.PercentageDiscount);
				}
				base.GameLogic.UI.SaleHUDButton.gameObject.SetActive(SaleManager.Instance.ActiveSale != null);
				animations.Add(new ShowSaleDialogAnimation());
			}
		}
		// The unlock dialog needs the HighRoller experiment above 0 and a positive credit amount.
		// The resource unlock in EnterState has already happened either way.
		if (highRollerUnlock != null && UserManager.Instance.GetExperiment("HighRoller") > 0 && highRollerUnlock.CreditAmount > 0L)
		{
			StatsManager.Instance.LogEvent("HighRollerUnlock", new Dictionary<string, object> { 
			{
				"level",
				User.Level.LevelNum
			} }, false, 0L, false, 0.0, StatTarget.All);
			animations.Add(new ShowHighRollerUnlockAnimation
			{
				Config = highRollerUnlock
			});
		}
		// Either a fresh level-up from this spin or one deferred from an earlier autospin. A fresh
		// one takes priority and replaces any queued one.
		if (LastSpin.Result.MachineLevelUp != null || QueuedMachineLevelUp != null)
		{
			MachineLevelUp machineLevelUp = LastSpin.Result.MachineLevelUp;
			if (machineLevelUp == null)
			{
				machineLevelUp = QueuedMachineLevelUp;
			}
			else
			{
				// Analytics are logged only for fresh level-ups, so a deferred one is not counted
				// twice.
				StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "machineLevel", machineLevelUp.GrantedCredits);
				StatsManager.Instance.LogEvent("levelUpMachine", new Dictionary<string, object> { 
				{
					"machineLevel",
					machineLevelUp.Level.Level
				} }, false, 0L, false, 0.0, StatTarget.All);
			}
			// Levels 5, 10, 15 and so on get the full dialog, and other levels get the doober.
			// During autospin the dialog is stored instead, overwriting any earlier deferred one,
			// and nothing is queued for this spin.
			if (machineLevelUp.Level.Level % 5 == 0)
			{
				if (this.StateMachine is AutoSpinSlotsStateMachine)
				{
					QueuedMachineLevelUp = machineLevelUp;
				}
				else
				{
					QueuedMachineLevelUp = null;
					animations.Add(new ShowMachineLevelUpDialogAnimation
					{
						MachineName = base.SlotMachine.Config.Name,
						LevelUp = machineLevelUp,
						Rarity = base.SlotMachine.Config.MachineRarity
					});
				}
			}
			else
			{
				animations.Add(new ShowMachineLevelUpDooberAnimation
				{
					LevelUp = machineLevelUp
				});
			}
		}
		// Achievement animations and events apply only on high-roller machines.
		if (base.SlotMachine.Config.HighRoller)
		{
			List<Engine.Config.Achievement> completedAchievements = LastSpin.Result.CompletedAchievements;
			if (completedAchievements != null && completedAchievements.Count > 0)
			{
				foreach (Engine.Config.Achievement achievement in completedAchievements)
				{
					animations.Add(new ShowAchievementCompletedAnimation
					{
						Achievement = achievement
					});
					// Requires HighRollerTierStartDate to hold a value whenever an achievement
					// completes.
					System.TimeSpan sinceAvailable = System.DateTime.UtcNow - User.Stats.HighRollerTierStartDate.Value;
					Dictionary<string, object> achievementData = new Dictionary<string, object>();
					achievementData.Add("achievementName", achievement.Id);
					achievementData.Add("spinsTotal", User.Stats.HighRollerTotalSpins);
					achievementData.Add("spinsSinceAvailable", User.Stats.HighRollerTierSpins);
					achievementData.Add("hoursTotalSinceAvailable", sinceAvailable.TotalHours);
					StatsManager.Instance.LogEvent("HighRollerAchievementComplete", achievementData, false, 0L, false, 0.0, StatTarget.All);
				}
			}
			List<AchievementGroupReward> groupRewards = LastSpin.Result.CompletedGroupAchievements;
			if (groupRewards != null && groupRewards.Count > 0)
			{
				foreach (AchievementGroupReward groupReward in groupRewards)
				{
					animations.Add(new ShowAchievementTierCompletedAnimation
					{
						AchievementReward = groupReward
					});
					Dictionary<string, object> tierData = new Dictionary<string, object>();
					tierData.Add("tier", groupReward.Group);
					tierData.Add("spinsTotal", User.Stats.HighRollerTotalSpins);
					tierData.Add("spinsSinceAvailable", User.Stats.HighRollerTierSpins);
					StatsManager.Instance.LogEvent("HighRollerTierComplete", tierData, false, 0L, false, 0.0, StatTarget.All);
				}
				// After tier rewards, tier spin count and start date restart so the next tier
				// measures from now.
				User.Stats.HighRollerTierSpins = 0;
				User.Stats.HighRollerTierStartDate = System.DateTime.UtcNow;
			}
		}
		if (!string.IsNullOrEmpty(base.SlotMachine.Config.StickyPattern))
		{
			List<StickySymbolBuff> stickies = new List<StickySymbolBuff>();
			List<Buff> activeBuffs = User.BuffManager.GetValidActiveBuffs(base.SlotMachine.Config.Name, base.SlotMachine.Config.BetResource);
			foreach (Buff buff in activeBuffs)
			{
				// SuperStackSymbolBuff and SuperSymbolReplaceBuff derive from StickySymbolBuff but
				// are excluded.
				if (buff is StickySymbolBuff && !(buff is SuperStackSymbolBuff) && !(buff is SuperSymbolReplaceBuff))
				{
					stickies.Add(buff as StickySymbolBuff);
				}
			}
			// If any sticky buff has not been animated yet, the apply animation runs for all of
			// them and all are marked. Later spins then only lock them in place.
			if (stickies.Find((StickySymbolBuff s) => !s.Animated) != null)
			{
				animations.Add(new ApplyStickySymbolsAnimation
				{
					Stickies = stickies
				});
				foreach (StickySymbolBuff sticky in stickies)
				{
					sticky.Animated = true;
				}
			}
			else if (stickies.Count > 0)
			{
				animations.Add(new LockStickySymbolsAnimation
				{
					Stickies = stickies
				});
			}
		}
		List<SymbolWithPosition> hiddenWilds = new List<SymbolWithPosition>();
		foreach (Winning lineWinning in LastSpin.Result.Winnings)
		{
			if (lineWinning is WinningLine)
			{
				WinningLine winningLine = lineWinning as WinningLine;
				for (int index = 0; index < winningLine.Symbols.Count; index++)
				{
					SymbolWithPosition symbol = winningLine.Symbols[index];
					// Only symbols within the paid count of the line are considered, so with
					// Payout.Count 3 indexes 0 to 2 qualify. A position shared by several lines is
					// added once.
					if (winningLine.Payout.Count > index && symbol.Symbol.Type == "HiddenWild" && hiddenWilds.Find((SymbolWithPosition s) => s.x == symbol.x && s.y == symbol.y) == null)
					{
						hiddenWilds.Add(symbol);
					}
				}
			}
		}
		if (hiddenWilds.Count > 0)
		{
			animations.Add(new SwapSymbolAnimation(hiddenWilds));
		}
		// Only Credits winnings pass the filter, so the sort orders by Payout.Amount descending,
		// for example 50, 20, 5.
		List<Winning> creditWinnings = LastSpin.Result.Winnings.FindAll((Winning w) => (w is WinningLine || w is WinningScatter) && w.Payout.RewardType == "Credits");
		creditWinnings.Sort(delegate(Winning a, Winning b)
		{
			if (a.Payout.RewardType == b.Payout.RewardType)
			{
				return -a.Payout.Amount.CompareTo(b.Payout.Amount);
			}
			if (a.Payout.RewardType == "Credits")
			{
				return -1;
			}
			return 1;
		});
		List<WinningLine> winningLines = new List<WinningLine>();
		List<WinningScatter> winningScatters = new List<WinningScatter>();
		bool fiveOfAKind = false;
		foreach (Winning creditWinning in creditWinnings)
		{
			if (creditWinning is WinningLine)
			{
				winningLines.Add(creditWinning as WinningLine);
				// A credit line paying on exactly 5 symbols marks the spin as five of a kind.
				if ((creditWinning as WinningLine).Payout.Count == 5)
				{
					fiveOfAKind = true;
				}
			}
			else if (creditWinning is WinningScatter)
			{
				winningScatters.Add(creditWinning as WinningScatter);
			}
		}
		if (LastSpin.AllWinnings().SumResource("Credits") > 0.0)
		{
			hasWin = true;
			bool autoSpinState = StateMachine is AutoSpinSlotsStateMachine;
			BigWinType bigWinType = BigWinType.Not;
			double totalCredits = LastSpin.AllWinnings().SumResource("Credits");
			// Later checks override earlier ones. With bet 100 and thresholds 10/25/50, 1500 gives
			// BigWin, 3000 gives MegaWin and 6000 gives EpicWin. Comparisons are strict, and a
			// threshold of 0 disables that tier. Mega and Epic also require passing the Big
			// threshold.
			if (fiveOfAKind)
			{
				bigWinType = BigWinType.FiveOfAKind;
			}
			if (base.SlotMachine.Config.BigWinThreshold > 0.0 && totalCredits > LastSpin.BetAmount * base.SlotMachine.Config.BigWinThreshold)
			{
				bigWinType = BigWinType.BigWin;
				if (base.SlotMachine.Config.MegaWinThreshold > 0.0 && totalCredits > LastSpin.BetAmount * base.SlotMachine.Config.MegaWinThreshold)
				{
					bigWinType = BigWinType.MegaWin;
				}
				if (base.SlotMachine.Config.UltraWinThreshold > 0.0 && totalCredits > LastSpin.BetAmount * base.SlotMachine.Config.UltraWinThreshold)
				{
					bigWinType = BigWinType.EpicWin;
				}
			}
			string winSound = null;
			// Mega and Epic wins carry no win sound. Otherwise the first winning's symbol
			// MatchSound is used, falling back to the machine's sound chosen by total credits and
			// bet.
			if (bigWinType != BigWinType.MegaWin && bigWinType != BigWinType.EpicWin)
			{
				Winning firstWinning = null;
				if (LastSpin.Result.Winnings.Count > 0)
				{
					firstWinning = LastSpin.Result.Winnings[0];
				}
				if (firstWinning == null || firstWinning.Payout == null || firstWinning.Payout.Symbol == null || string.IsNullOrEmpty(firstWinning.Payout.Symbol.MatchSound))
				{
					winSound = base.SlotMachine.Config.GetWinSound(LastSpin.AllWinnings().SumResource("Credits"), LastSpin.BetAmount);
				}
				else
				{
					winSound = firstWinning.Payout.Symbol.MatchSound;
				}
			}
			animations.Add(new AllWinningLinesAnimations(winningLines, winningScatters, LastSpin.AllWinnings().SumResource("Credits"), autoSpinState, bigWinType, winSound));
			// For example, 500 credits on a bet of 50 gives a multiplier of 10.
			double multiplier = totalCredits / LastSpin.BetAmount;
			UserManager.Instance.SetQuestResource("Single_Spin_Multiplier", multiplier, false);
			UserManager.Instance.SetQuestResource("Single_Spin_Absolute", totalCredits, false);
			UserManager.Instance.SetQuestResource(base.SlotMachine.Config.Name + "_Credits_Earned", totalCredits, true);
			if (AdManager.Instance.WaitingForPostBonusAd)
			{
				// The flag is one-shot: it is cleared here so the ad is queued after only one win.
				AdManager.Instance.WaitingForPostBonusAd = false;
				animations.Add(new ShowPostWinAd());
			}
		}
		// Per-line animations are skipped when Autospinning is set, which is a separate check from
		// the state machine type used elsewhere.
		if (!this.Autospinning)
		{
			foreach (Winning animWinning in creditWinnings)
			{
				if (animWinning is WinningLine)
				{
					animations.Add(new WinningLineAnimation(animWinning as WinningLine, LastSpin.BetAmount, User));
				}
				else if (animWinning is WinningScatter)
				{
					animations.Add(new WinningScatterAnimation(animWinning as WinningScatter, LastSpin.BetAmount, User));
				}
			}
		}
		if (!hasWin && (this.Autospinning || this.StateMachine is AutoSpinSlotsStateMachine))
		{
			// Losing spins in autospin get a 0.4 pause in place of win animations.
			animations.Add(new SpacerAnimation(0.4f));
		}
		if (hasWin)
		{
			// The outcome's streak counter is passed 1 with the flag true, while the opposite
			// counter is set to 0 with the flag false.
			UserManager.Instance.SetQuestResource("Concurrent_Win", 1.0, true);
			UserManager.Instance.SetQuestResource("Concurrent_Loss", 0.0, false);
			if (!(this.StateMachine is AutoSpinSlotsStateMachine))
			{
				base.GameLogic.ToggleDoubleOrNothing(true);
				base.GameLogic.ToggleWatchToEarn(false);
			}
		}
		else
		{
			UserManager.Instance.SetQuestResource("Concurrent_Loss", 1.0, true);
			UserManager.Instance.SetQuestResource("Concurrent_Win", 0.0, false);
		}
		UserManager.Instance.SetQuestResource("Single_Spin_Diamonds", spinExp, false);
		TradeResult tradeResult = LastSpin.Result.Winnings.Find((Winning w) => w is TradeResult) as TradeResult;
		// The fragment meter reset plays only with in-machine progression enabled and a trade
		// result paying Bonus.
		if (base.GameLogic.InMachineProgressionEnabled && tradeResult != null && tradeResult.Payout.RewardType == "Bonus")
		{
			animations.Add(new BonusFragmentResetAnimation(base.GameLogic.ProgressMeter.ResetAnimationTime));
		}
		return animations;
	}
}
