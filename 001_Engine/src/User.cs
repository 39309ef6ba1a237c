/*
 * Holds one player's saved state: a resource dictionary keyed by name, per-machine tournament
 * records, per-machine progressive jackpot timers, flags and dates. Every change to Credits,
 * whether through the Credits setter or UpdateResource, goes through InvokeCreditsChanged, which
 * raises OnCreditsChanged only when the value actually differs. The level is derived from Exp
 * against GameConfig.Instance.Levels. In a tournament, StepTournament moves simulated opponents
 * along their recordings, RecordSpin and RecordDoubleOrNothing move the user's score and the
 * reward pool, and GetPlaceInTournament feeds both the rewards and CompleteTurn's stats. The
 * constructor leaves Dates, Flags, TournamentCollection, ProgressiveJackpotData and other
 * collections null, so EnsureSetup must run before the members that index them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Engine;
using Engine.Config;

namespace Engine
{
	public class User
	{
		/// <summary>
		/// Seeds Credits at 100 and Exp at 0, so the Credits and Exp properties can index those
		/// entries without checking. LastCollection starts at DateTime.MinValue, so the first
		/// CollectBonus call always passes its time check.
		/// </summary>
		public User()
		{
			Resources = new Dictionary<string, Resource>();
			Resources.Add("Credits", new Resource { Name = "Credits", Count = 100 });
			Resources.Add("Exp", new Resource { Name = "Exp", Count = 0 });
			BetAmount = 5;
			HighestGrantedLevel = 1;
			LastCollection = DateTime.MinValue;
			Stats = new Stats();
			BuffManager = new BuffManager();
			IsFBUser = false;
		}

		/// <summary>
		/// A flag counts as set when its key is present; HasFlag never reads the stored bool.
		/// </summary>
		public Dictionary<string, bool> Flags;

		string userID;
		public string UserID
		{
			get { return userID; }
			set { userID = value; }
		}

		Dictionary<string, Resource> resources;
		public Dictionary<string, Resource> Resources
		{
			get { return resources; }
			set { resources = value; }
		}

		Stats stats;
		public Stats Stats
		{
			get { return stats; }
			set { stats = value; }
		}

		string currentVersion;
		public string CurrentVersion
		{
			get { return currentVersion; }
			set { currentVersion = value; }
		}

		int currentLobby;
		public int CurrentLobby
		{
			get { return currentLobby; }
			set { currentLobby = value; }
		}

		List<string> userModHistory;
		public List<string> UserModHistory
		{
			get { return userModHistory; }
			set { userModHistory = value; }
		}

		BundleConfig lastBundleConfig;
		public BundleConfig LastBundleConfig
		{
			get { return lastBundleConfig; }
			set { lastBundleConfig = value; }
		}

		List<Incentive> pendingIncentives;
		public List<Incentive> PendingIncentives
		{
			get { return pendingIncentives; }
			set { pendingIncentives = value; }
		}

		BuffManager buffManager;
		public BuffManager BuffManager
		{
			get { return buffManager; }
			set { buffManager = value; }
		}

		Dictionary<string, DateTime> dates;
		public Dictionary<string, DateTime> Dates
		{
			get { return dates; }
			set { dates = value; }
		}

		Dictionary<string, FBFriend> fbFriends;
		public Dictionary<string, FBFriend> FBFriends
		{
			get { return fbFriends; }
			set { fbFriends = value; }
		}

		Dictionary<string, DateTime> saleTimestamps;
		public Dictionary<string, DateTime> SaleTimestamps
		{
			get { return saleTimestamps; }
			set { saleTimestamps = value; }
		}

		int highestGrantedLevel;
		public int HighestGrantedLevel
		{
			get { return highestGrantedLevel; }
			set { highestGrantedLevel = value; }
		}

		DateTime? saveDate;
		public DateTime? SaveDate
		{
			get { return saveDate; }
			set { saveDate = value; }
		}

		int saveCycle;
		public int SaveCycle
		{
			get { return saveCycle; }
			set { saveCycle = value; }
		}
		
		bool isFBUser;
		public bool IsFBUser
		{
			get { return isFBUser; }
			set { isFBUser = value; }
		}

		bool muteSound;
		public bool MuteSound { 
			get { return muteSound; }
			set { muteSound = value; }
		}

        bool muteMusic;
        public bool MuteMusic
        {
            get { return muteMusic; }
			set { muteMusic = value; }
        }

		bool tournamentsDisabled;
		public bool TournamentsDisabled
		{
			get { return tournamentsDisabled; }
			set { tournamentsDisabled = value; }
		}

		/// <summary>
		/// Its Tournaments dictionary is keyed by machine name, and every tournament method here
		/// indexes it that way.
		/// </summary>
		TournamentCollection tournamentCollection;
		public TournamentCollection TournamentCollection
		{
			get { return tournamentCollection; }
			set { tournamentCollection = value; }
		}

		bool quickAutoSpin;
		/// <summary>
		/// Setting this to true causes the autospin to occur in a more quick video style.
		/// </summary>
		public bool QuickAutoSpin
		{
			get { return quickAutoSpin; }
			set { quickAutoSpin = value; }
		}

		SpinResultMode resultMode;
		public SpinResultMode ResultMode
		{
			get { return resultMode; }
			set { resultMode = value; }
		}

		DoubleOrNothingData doubleOrNothingData;
		public DoubleOrNothingData DoubleOrNothingData
		{
			get { return doubleOrNothingData; }
			set { doubleOrNothingData = value; }
		}

		/// <summary>
		/// The outer key is a progressive config Id, used as the machine name. The inner key is one
		/// of "MiniJackpot", "MajorJackpot" or "GrandJackpot".
		/// </summary>
		Dictionary<string, Dictionary<string, JackpotData>> progressiveJackpotData;
		public Dictionary<string, Dictionary<string, JackpotData>> ProgressiveJackpotData
		{
			get { return progressiveJackpotData; }
			set { progressiveJackpotData = value; }
		}

		public event CreditsChangedDelegate OnCreditsChanged;

		/// <summary>
		/// Walks the levels in list order and keeps the last one whose RequiredExp is at or below
		/// Exp, stopping at the first level it cannot reach, so the list must be sorted ascending.
		/// With levels needing 0, 100 and 250 and an Exp of 150, the result is the second level. It
		/// is null when the list is empty or Exp is below the first requirement.
		/// </summary>
		public Level Level
		{
			get
			{
				Level returnValue = null;

				for (int i = 0; i < GameConfig.Instance.Levels.Count; i++)
				{
					if (Exp >= GameConfig.Instance.Levels[i].RequiredExp)
					{
						returnValue = GameConfig.Instance.Levels[i];
					}
					else
					{
						break;
					}
				}

				return returnValue;
			}
		}

		DateTime lastCollection;
		public DateTime LastCollection
		{
			get { return lastCollection; }
			set { lastCollection = value; }
		}

		/// <summary>
		/// GetResource creates each missing counter at 0 before it is overwritten with a starting
		/// value. 350 / 7 is integer division and gives 50.
		/// </summary>
		public void SetupNewUser()
		{
			GetResource("RatingSessionDays").Count = 0;
			ResultMode = SpinResultMode.Up;
			GetResource("SpinsSinceBonus").Count = 350 / 7;
			GetResource("SpinsSinceFreeSpin").Count = 110;
			GetResource("SpinsSinceBigWin").Count = 220;
		}

		/// <summary>
		/// Replaces only members that are null, so saved data survives. A CurrentLobby below 1 is
		/// raised to 1. BuffManager is replaced on every call, which discards any instance built
		/// earlier.
		/// </summary>
		public void EnsureSetup()
		{
			if (UserModHistory == null)
				UserModHistory = new List<string>();
			if (UserID == null)
				UserID = Guid.NewGuid().ToString();
			if (PendingIncentives == null)
				PendingIncentives = new List<Incentive>();
			if (Dates == null)
				Dates = new Dictionary<string, DateTime>();
			if (CurrentLobby < 1)
				CurrentLobby = 1;
			if (FBFriends == null)
				FBFriends = new Dictionary<string, FBFriend>();
			if (SaleTimestamps == null)
				SaleTimestamps = new Dictionary<string, DateTime>();
			if (DoubleOrNothingData == null)
				DoubleOrNothingData = new DoubleOrNothingData();
			if (ProgressiveJackpotData == null)
				ProgressiveJackpotData = new Dictionary<string, Dictionary<string, JackpotData>>();
			if (TournamentCollection == null)
				TournamentCollection = new TournamentCollection();
			if (Flags == null)
				Flags = new Dictionary<string, bool>();
			BuffManager = new BuffManager();
		}

		/// <summary>
		/// Defaults to 240 minutes. A stored DailyBonusTimeMod count is truncated to int, so 90.7
		/// becomes 90, and a zero or negative result falls back to 240. The setter replaces the
		/// whole Resource object, so a reference to the old one stops tracking the value.
		/// </summary>
		public int DailyBonusMinuteDuration
		{
			get
			{
				int dailyBonusMinuteDuration = 240;
				if (Resources.ContainsKey("DailyBonusTimeMod"))
					dailyBonusMinuteDuration = (int)Resources["DailyBonusTimeMod"].Count;
				if (dailyBonusMinuteDuration <= 0)
					dailyBonusMinuteDuration = 240;
				return dailyBonusMinuteDuration;
			}
			set
			{
				Resources["DailyBonusTimeMod"] = new Resource
				{
					Name = "DailyBonusTimeMod",
					Count = value
				};
			}
		}

		/// <summary>
		/// Reads 0 when no entry exists, without creating one, unlike GetResource.
		/// </summary>
		public double DailyBonusCreditBuff
		{
			get 
			{
				double dailyBonusCreditBuff = 0;
				if (Resources.ContainsKey("DailyBonusCreditBuff"))
				{
					dailyBonusCreditBuff = Resources["DailyBonusCreditBuff"].Count;
				}
				return dailyBonusCreditBuff; 
			}
			set 
			{
				Resources["DailyBonusCreditBuff"] = new Resource
				{
					Name = "DailyBonusCreditBuff",
					Count = value
				};
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException if the "Credits" entry has been removed from Resources. The
		/// setter assigns the value outright rather than adding to it, then notifies listeners with
		/// the old and new values.
		/// </summary>
		public double Credits
		{
			get { return Resources["Credits"].Count; }
			set
			{
				var oldValue = Resources["Credits"].Count;
				Resources["Credits"].Count = value;
                InvokeCreditsChanged(oldValue, value);
			}
		}

		/// <summary>
		/// The setter bypasses the level-cap clamp that UpdateResource applies to Exp.
		/// </summary>
		public double Exp
		{
			get { return Resources["Exp"].Count; }
			set { Resources["Exp"].Count = value; }
		}

		double betAmount;
		public double BetAmount
		{
			get { return betAmount; }
			set { betAmount = value; }
		}

		public void UpdateResources(List<Resource> resources)
		{
			foreach (Resource resource in resources)
			{
				UpdateResource(resource);
			}
		}

		/// <summary>
		/// Treats res.Count as a delta, not a new value, and creates a missing entry at 0 first.
		/// Exp is clamped to the highest level's RequiredExp. For Credits, going from 100 with a
		/// Count of -30 gives 70 and raises the event with (100, 70). Other names get no clamp and
		/// no event, and negative deltas can push any count below zero.
		/// </summary>
		public void UpdateResource(Resource res)
		{
			if (!Resources.ContainsKey(res.Name))
			{
				Resources[res.Name] = new Resource { Name = res.Name, Count = 0 };
			}
            
			var oldValue = Resources[res.Name].Count;
			Resources[res.Name].Count += res.Count;

			if (res.Name == "Exp")
			{
				Level highestLevel = GameConfig.Instance.HighestLevel();
				if (Resources[res.Name].Count > highestLevel.RequiredExp)
				{
					Resources[res.Name].Count = highestLevel.RequiredExp;
				}
			}
			else if (res.Name == "Credits")
			{
				InvokeCreditsChanged(oldValue, Resources[res.Name].Count);
			}
		}

		/// <summary>
		/// Returns the live Resource stored in the dictionary, so writing its Count changes the
		/// user directly, as SetupNewUser does.
		/// </summary>
		public Resource GetResource(string name)
		{
			if (!Resources.ContainsKey(name))
			{
				Resources[name] = new Resource { Name = name, Count = 0 };
			}
			return Resources[name];
		}

		public bool HasTournamentForMachine(string machineName)
		{
			return TournamentCollection.Tournaments.ContainsKey(machineName);
		}

		/// <summary>
		/// A machine with no tournament counts as expired. Otherwise the tournament has expired
		/// once StartTime plus Duration is before the current UTC time.
		/// </summary>
		public bool HasTournamantExpired(string machineName)
		{
			if (!HasTournamentForMachine(machineName))
				return true;

			var tournament = TournamentCollection.Tournaments[machineName];
			return tournament.StartTime + tournament.Duration < DateTime.UtcNow;
		}

		/// <summary>
		/// Only positive rewards are credited, and they go through UpdateResource so
		/// OnCreditsChanged fires.
		/// </summary>
		public double GrantTournamentReward(string machineName)
		{
			double reward = CalculateTournamentReward(machineName);
			if (reward > 0)
			{
				UpdateResource(new Resource { Name = "Credits", Count = reward });
			}
			return reward;
		}

		/// <summary>
		/// Places are zero-based, so 0 pays the first-place share. Places 3 to 19 pay the
		/// top-twenty share, 20 to 49 the top-fifty share, and 50 or more pay nothing. The result
		/// is rounded up: a pool of 1000 at a share of 0.3332 gives 333.2, which becomes 334.
		/// </summary>
		public double CalculateTournamentReward(string machineName)
		{
			if (!HasTournamentForMachine(machineName))
				return 0;

			double reward;

			Tournament tournament = GetTournamentForMachine(machineName);
			TournamentConfig config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);

			double pool = tournament.CurrentRewardPool;

			int place = GetPlaceInTournament(machineName);
			if (place == 0)
			{
				reward = pool * config.PercentRewardFirstPlace;
			}
			else if (place == 1)
			{
				reward = pool * config.PercentRewardSecondPlace;
			}
			else if (place == 2)
			{
				reward = pool * config.PercentRewardThirdPlace;
			}
			else if (place < 20)
			{
				reward = pool * config.PercentRewardTopTwenty;
			}
			else if (place < 50)
			{
				reward = pool * config.PercentRewardTopFifty;
			}
			else
			{
				reward = 0;
			}

			return Math.Ceiling(reward);
		}

		public bool HasTournamantStarted(string machineName)
		{
			if (!HasTournamentForMachine(machineName))
				return false;

			var tournament = TournamentCollection.Tournaments[machineName];
			return tournament.StartTime < DateTime.UtcNow;
		}

		public Tournament GetTournamentForMachine(string machineName)
		{
			return HasTournamentForMachine(machineName) ? 
				TournamentCollection.Tournaments[machineName] : 
				null;
		}

		public void SetTournamentForMachine(string machineName, Tournament tournament)
		{
			TournamentCollection.Tournaments[machineName] = tournament;
		}

		public void ClearTournamentForMachine(string machineName)
		{
			if (HasTournamentForMachine(machineName))
			{
				TournamentCollection.Tournaments.Remove(machineName);
			}
		}

		/// <summary>
		/// Counts the opponents ahead of the user and relies on Opponents being sorted by
		/// descending score, as StepTournament leaves it. A tie goes to the user: with opponents at
		/// 900, 500 and 300 and a user score of 500, the place is 1. Returns -1 when the tournament
		/// or its config is missing.
		/// </summary>
		public int GetPlaceInTournament(string machineName)
		{
			var tournament = GetTournamentForMachine(machineName);
			var config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);
			if (tournament == null || config == null)
				return -1;

			var place = 0;
			foreach (var entrant in tournament.Opponents)
			{
				if (entrant.CurrentScore <= tournament.UserCurrentScore)
				{
					return place;
				}
				place++;
			}

			return place;
		}

		/// <summary>
		/// Steps every tournament once and returns the machine names of those that have now
		/// expired. ToList forces the stepping to happen during this call rather than later.
		/// </summary>
		public List<string> UpdateTournaments()
		{
			return (TournamentCollection.Tournaments
				.Where((tournament => UpdateTournament(tournament.Key)))
				.Select(tournament => tournament.Key)).ToList();
		}

		// returns true if the tournament expired
		public bool UpdateTournament(string machineName)
		{
			// A tournament that has not started yet is neither stepped nor reported as expired.
			if (!HasTournamantStarted(machineName))
			{
				return false;
			}

			StepTournament(machineName);

			return HasTournamantExpired(machineName);
		}

		/// <summary>
		/// Advances each simulated opponent toward the next point of its recording, adds the
		/// configured Take of each score change to the reward pool, and then re-sorts the
		/// opponents. One Random and one timestamp are shared by the whole step.
		/// </summary>
		public void StepTournament(string machineName)
		{
			var random = new Random();

			var now = DateTime.UtcNow;

			var tournament = GetTournamentForMachine(machineName);
			var config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);
			if (tournament == null || config == null)
				return;

			bool hasJustExpired = false;

			// An expired round restarts only if the user never won a spin in it and the user's
			// level at the start is at most one above the current level. The new StartTime is
			// backdated by a random amount of up to 5% of Duration, and the pool, total bet and
			// spin count are cleared.
			if (HasTournamantExpired(machineName) && !tournament.HasWonOneSpin && tournament.UserLevelAtTournamentStart <= Level.LevelNum + 1)
			{
				// give user another shake at it 
				tournament.StartTime = DateTime.UtcNow - TimeSpan.FromSeconds(random.NextDouble() * 0.05 * tournament.Duration.TotalSeconds);
				tournament.CurrentRewardPool = 0;
				tournament.UserTotalBet = 0;
				tournament.UserSpinCount = 0;
				hasJustExpired = true;
			}

			foreach (var entrant in tournament.Opponents)
			{
				// Finds the first recording point whose absolute time, StartTime plus the point's
				// Time, is at or after now. If there is none, the recording is finished and the
				// score stays where it is.
				var currentstep = entrant.Recording.FirstOrDefault(dataPoint => tournament.StartTime + dataPoint.Time >= now);
				if (currentstep == null)
					continue;

				var laststep = entrant.Recording.IndexOf(currentstep) - 1;
				if (laststep > -1)
				{
					if (hasJustExpired)
					{
						entrant.CurrentScore = entrant.Recording[laststep].EndScore;
					}
					else
					{
						// respect initial offset
						entrant.CurrentScore = Math.Max(entrant.Recording[laststep].EndScore, entrant.CurrentScore);
					}
				}
				else if (hasJustExpired)
				{
					// we're between tournaments: set to zero -- to offset reset, above
					entrant.CurrentScore = 0;
				}

				// Moves the score a random fraction of the gap toward the next point's StartScore.
				// With a score of 200, a StartScore of 300 and a random value of 0.4, the score
				// rises by 40 to 240 and the pool grows by Take times 40. If the score is already
				// above StartScore, the delta is negative.
				var delta = random.NextDouble() * (currentstep.StartScore - entrant.CurrentScore);
				tournament.CurrentRewardPool += config.Take * delta;
				entrant.CurrentScore += delta;
			}

			// Sorts by descending score, which GetPlaceInTournament depends on.
			tournament.Opponents.Sort((t1, t2) => Math.Sign(t2.CurrentScore - t1.CurrentScore));
		}

		/// <summary>
		/// Adds a signed double-or-nothing result to the user's score, keeping the score at zero or
		/// above.
		/// </summary>
		public void RecordDoubleOrNothing(string machineName, double result)
		{
			var tournament = GetTournamentForMachine(machineName);
			var config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);
			if (tournament == null || config == null)
				return;

			tournament.UserCurrentScore += result;

			// lower bound
			if (tournament.UserCurrentScore < 0)
			{
				// Cuts a loss down to what was actually removed. A score of 30 with a result of
				// -50 reaches -20, so result becomes -30 and the score is set to 0, and the pool
				// then changes by Take times -30.
				result -= tournament.UserCurrentScore;
				tournament.UserCurrentScore = 0;
			}

			tournament.CurrentRewardPool += config.Take * result;

			if (result < 0)
			{
				// On a loss, only the last recording point is trimmed. It is dropped if the score
				// fell below its StartScore, or its EndScore is lowered if the score fell below
				// that.
				if (tournament.UserRecording != null && tournament.UserRecording.Count > 0)
				{
					var last = tournament.UserRecording.Last();
					if (tournament.UserCurrentScore < last.StartScore)
					{
						tournament.UserRecording.RemoveAt(tournament.UserRecording.Count - 1);
					}
					else if (tournament.UserCurrentScore < last.EndScore)
					{
						last.EndScore = tournament.UserCurrentScore;
					}
				}
			}
		}

		/// <summary>
		/// Only winning spins change the score, the pool and HasWonOneSpin. Bet and spin count are
		/// added for every spin.
		/// </summary>
		public void RecordSpin(string machineName, double bet, double winnings, bool isBigWin)
		{
			var tournament = GetTournamentForMachine(machineName);
			var config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);
			if (tournament == null || config == null)
				return;

			if (winnings > 0)
			{
				// A new recording point is added on a big win, on the first win, or when at least
				// 30 seconds of tournament time have passed since the last point. Otherwise the
				// winnings only raise the score.
				if (isBigWin || tournament.UserRecording == null || tournament.UserRecording.Count == 0 ||
					(DateTime.UtcNow - tournament.StartTime).TotalSeconds >=
					tournament.UserRecording.Last().Time.TotalSeconds + 30)
				{
					if (tournament.UserRecording == null)
					{
						tournament.UserRecording = new List<TournamentDataPoint>();
					}
					tournament.UserRecording.Add(new TournamentDataPoint
					{
						StartScore = tournament.UserCurrentScore,
						EndScore = tournament.UserCurrentScore + winnings,
						Time = DateTime.UtcNow - tournament.StartTime
					});
				}

				tournament.CurrentRewardPool += config.Take * winnings;
				tournament.UserCurrentScore += winnings;

				tournament.HasWonOneSpin = true;
			}
			tournament.UserTotalBet += bet;
			tournament.UserSpinCount += 1;
		}

		// record completion in tournament stats
		public void CompleteTurn(string machineName)
		{
			// HasWonOneSpin is the gate here, because RecordSpin sets it in the same call that
			// adds the first recording point.
			var tournament = GetTournamentForMachine(machineName);
			if (tournament == null || !tournament.HasWonOneSpin)
				return;

			// final step
			var last = tournament.UserRecording.Last();
			// Closes the recording with a point at Duration when the score has risen past the last
			// recorded EndScore.
			if (last.EndScore < tournament.UserCurrentScore)
			{
				tournament.UserRecording.Add(new TournamentDataPoint
				{
					StartScore = last.EndScore,
					EndScore = tournament.UserCurrentScore,
					Time = tournament.Duration
				});
			}

			var place = GetPlaceInTournament(machineName);
			var prize = CalculateTournamentReward(machineName);

			// Stats slots 0 to 4 count first, second, third, top-twenty and top-fifty finishes. A
			// place of 50 or more returns here, so it is added neither to History nor to
			// TournamentsPlayed.
			if (place == 0)
			{
				TournamentCollection.Stats[0]++;
			}
			else if (place == 1)
			{
				TournamentCollection.Stats[1]++;
			}
			else if (place == 2)
			{
				TournamentCollection.Stats[2]++;
			}
			else if (place < 20)
			{
				TournamentCollection.Stats[3]++;
			}
			else if (place < 50)
			{
				TournamentCollection.Stats[4]++;
			}
			else
			{
				return;
			}

			// History is newest first. The prize has already been rounded up, so the int cast only
			// drops a zero fraction. The date is local time, while tournament timing uses UTC.
			TournamentCollection.History.Insert(0, new TournamentStanding
			{
				Place = place,
				Prize = (int)prize,
				Date = DateTime.Now,
				Game = machineName
			});

			// Keeps History at 1000 entries by dropping the oldest one.
			if (TournamentCollection.History.Count > 1000)
			{
				// remove from end
				TournamentCollection.History.RemoveAt(TournamentCollection.History.Count - 1);
			}

			++TournamentCollection.TournamentsPlayed;
		}

		/// <summary>
		/// Reports one jackpot whose reset window passed, together with its value at the moment it
		/// was detected.
		/// </summary>
		public struct ResetEntry
		{
			public string MachineName;
			public string JackpotName;
			public double JackpotValue;
		}

		/// <summary>
		/// Creates the three jackpot records for any config not seen before, with both dates set to
		/// DateTime(0). It then rolls every jackpot forward to the current time and returns the
		/// resets that happened while the user was away.
		/// </summary>
		public List<ResetEntry> InitJackpotCounters()
		{
			var random = new Random();
			var now = DateTime.UtcNow;
			var resetList = new List<ResetEntry>();

			foreach (var config in GameConfig.Instance.ProgressiveJackpotConfigs)
			{
				if (!ProgressiveJackpotData.ContainsKey(config.Id))
				{
					ProgressiveJackpotData[config.Id] = new Dictionary<string, JackpotData>
					{
						{"MiniJackpot", new JackpotData {StartDate = new DateTime(0), ResetDate = new DateTime(0), JackpotSessions = 0}},
						{"MajorJackpot", new JackpotData {StartDate = new DateTime(0), ResetDate = new DateTime(0), JackpotSessions = 0}},
						{"GrandJackpot", new JackpotData {StartDate = new DateTime(0), ResetDate = new DateTime(0), JackpotSessions = 0}}
					};
				}

				var data = ProgressiveJackpotData[config.Id];
				data["MiniJackpot"] =
					ConditionallyRecalculateJackpotCounter(random, config, "MiniJackpot", now, data["MiniJackpot"], ref resetList);
				data["MajorJackpot"] =
					ConditionallyRecalculateJackpotCounter(random, config, "MajorJackpot", now, data["MajorJackpot"], ref resetList);
				data["GrandJackpot"] =
					ConditionallyRecalculateJackpotCounter(random, config, "GrandJackpot", now, data["GrandJackpot"], ref resetList);
			}

			return resetList;
		}

		/// <summary>
		/// Works out the jackpot's current value from the time since StartDate. It then moves the
		/// window forward if now has passed ResetDate, changing the passed JackpotData object in
		/// place. An unknown jackpot name is returned unchanged.
		/// </summary>
		private JackpotData ConditionallyRecalculateJackpotCounter(
			Random random, 
			ProgressiveJackpotConfig config, 
			string jackpot, 
			DateTime now, 
			JackpotData data, 
			ref List<ResetEntry> resetList)
		{
			long resetDelay;
			long resetSD;
			double cap;
			double timeSinceReset = (now - data.StartDate).TotalSeconds;
			switch (jackpot)
			{
				case "MiniJackpot":
					resetDelay = config.MiniResetDelay;
					resetSD = config.MiniResetStandardDeviation;
                    cap = config.MiniJackpotCap * CalculateReward(timeSinceReset / ProgressiveJackpotConfig.MiniJackpotCapTime);
					break;
				case "MajorJackpot":
					resetDelay = config.MajorResetDelay;
					resetSD = config.MajorResetStandardDeviation;
                    cap = config.MajorJackpotCap * CalculateReward(timeSinceReset / ProgressiveJackpotConfig.MajorJackpotCapTime);
					break;
				case "GrandJackpot":
					resetDelay = config.GrandResetDelay;
					resetSD = config.GrandResetStandardDeviation;
					cap = config.GrandJackpotCap * CalculateReward(timeSinceReset / ProgressiveJackpotConfig.GrandJackpotCapTime);
					break;
				default:
					return data;
			}

			int protect = 10; // infinite loop protection

			// check jackpot window expired
			if (now > data.ResetDate)
			{
				// log for autospin jackpot reset
				if (data.ResetDate != new DateTime(0))
				{
					resetList.Add(new ResetEntry
					{
						MachineName = config.Id,
						JackpotName = jackpot,
						JackpotValue = cap
					});
				}

				// Chains consecutive windows, each starting at the previous ResetDate, until one
				// contains now. The first 10 passes chain windows this way. From the eleventh pass
				// on, the start is instead placed at now minus a half-scale delay, which ends long
				// catch-ups such as one starting from DateTime(0).
				while (now > data.ResetDate)
				{
					if (protect-- <= 0)
					{
						data.StartDate = now - CalculateResetDelay(random, resetDelay / 2, resetSD / 2);
					}
					else
					{
						data.StartDate = data.ResetDate;
					}
					data.ResetDate = data.StartDate + CalculateResetDelay(random, resetDelay, resetSD);
				}
			}

			return data;
		}

		/// <summary>
		/// Growth follows the same curve as in ConditionallyRecalculateJackpotCounter. buffer adds
		/// seconds to the elapsed time, so a caller can get the value a little ahead of now. The
		/// method returns 0 for an unknown jackpot name, and indexing a machine with no data throws
		/// KeyNotFoundException.
		/// </summary>
		public double GetJackpot(string machine, string jackpot, double buffer = 0)
		{
			var timeSinceStart = (DateTime.UtcNow - ProgressiveJackpotData[machine][jackpot].StartDate).TotalSeconds + buffer;
			var config = GameConfig.Instance.GetProgressiveConfigForMachine(machine);
			switch (jackpot)
			{
				case "MiniJackpot":
					return config.MiniJackpotCap * CalculateReward(timeSinceStart / ProgressiveJackpotConfig.MiniJackpotCapTime);
				case "MajorJackpot":
                    return config.MajorJackpotCap * CalculateReward(timeSinceStart / ProgressiveJackpotConfig.MajorJackpotCapTime);
				case "GrandJackpot":
                    return config.GrandJackpotCap * CalculateReward(timeSinceStart / ProgressiveJackpotConfig.GrandJackpotCapTime);
			}
			return 0;
		}

		/// <summary>
		/// Maps elapsed time, as a fraction of the cap time, onto a log curve clamped to between 0
		/// and 1. A fraction of 0 gives 0, 0.5 gives log10(100) / 2.2988, which is about 0.87, and
		/// 1 gives about 1. NaN, infinite or negative samples, from fractions below -1/198, become
		/// 0.
		/// </summary>
		public double CalculateReward(double percent)
		{
			var sample = Math.Log10(198 * percent + 1) / 2.2988;
			if (double.IsNaN(sample) || double.IsInfinity(sample) || sample < 0)
			{
				return 0.0;
			}
			else if (sample > 1)
			{
				return 1.0;
			}
			return sample;
		}

		public int GetJackpotSessions(string machine, string jackpot)
		{
			return ProgressiveJackpotData[machine][jackpot].JackpotSessions;
		}

		/// <summary>
		/// One session counts toward all three tiers at once.
		/// </summary>
		public void IncrementJackpotSessions(string machine)
		{
			ProgressiveJackpotData[machine]["GrandJackpot"].JackpotSessions++;
			ProgressiveJackpotData[machine]["MajorJackpot"].JackpotSessions++;
			ProgressiveJackpotData[machine]["MiniJackpot"].JackpotSessions++;
		}

		/// <summary>
		/// Resetting a tier clears the session counts of that tier and of every tier below it, so
		/// Grand clears all three. A new window then starts now.
		/// </summary>
		public void ResetJackpot(string machine, string jackpot)
		{
			long resetDelay;
			long resetSD;
			var config = GameConfig.Instance.GetProgressiveConfigForMachine(machine);
			switch (jackpot)
			{
				case "MiniJackpot":
					resetDelay = config.MiniResetDelay;
					resetSD = config.MiniResetStandardDeviation;
					ProgressiveJackpotData[machine]["MiniJackpot"].JackpotSessions = 0;
					break;
				case "MajorJackpot":
					resetDelay = config.MajorResetDelay;
					resetSD = config.MajorResetStandardDeviation;
					ProgressiveJackpotData[machine]["MajorJackpot"].JackpotSessions = 0;
					ProgressiveJackpotData[machine]["MiniJackpot"].JackpotSessions = 0;
					break;
				case "GrandJackpot":
					resetDelay = config.GrandResetDelay;
					resetSD = config.GrandResetStandardDeviation;
					ProgressiveJackpotData[machine]["GrandJackpot"].JackpotSessions = 0;
					ProgressiveJackpotData[machine]["MajorJackpot"].JackpotSessions = 0;
					ProgressiveJackpotData[machine]["MiniJackpot"].JackpotSessions = 0;
					break;
				default:
					resetDelay = 0;
					resetSD = 0;
					break;
			}
			var now = DateTime.UtcNow;
			ProgressiveJackpotData[machine][jackpot].StartDate = now;
			ProgressiveJackpotData[machine][jackpot].ResetDate =
				now + CalculateResetDelay(new Random(), resetDelay, resetSD);
		}

		/// <summary>
		/// A reference type, so changes made through ProgressiveJackpotData or a returned object
		/// are seen by every holder.
		/// </summary>
		public class JackpotData
		{
			public DateTime StartDate;
			public DateTime ResetDate;
			public int JackpotSessions;
		}

		/// <summary>
		/// Calculates the reset delay, given random perturbation.
		/// </summary>
		/// <param name="random">A random number generator.</param>
		/// <param name="medianResetDelay">The time that the jackpot will most likely be won.</param>
		/// <param name="sdResetDelay">The standard deviation of the time that the jackpot will be won.</param>
		/// <returns>The delay until the jackpot will be won.</returns>
		public TimeSpan CalculateResetDelay(Random random, long medianResetDelay, long sdResetDelay)
		{
			// Scales the NextGaussian sample by the deviation, adds the median, and floors the
			// result at one deviation. With a median of 3600, a deviation of 600 and a sample of
			// -6, the raw value is 0, so the delay becomes 600 seconds.
			var sample = Math.Max(random.NextGaussian() * sdResetDelay + medianResetDelay, sdResetDelay);
			return TimeSpan.FromSeconds(sample);
		}

		public bool HasFlag(string flag)
		{
			return Flags.ContainsKey(flag);
		}

		public void SetFlag(string flag)
		{
			Flags[flag] = true;
		}

		public void UnsetFlag(string flag)
		{
			if (Flags.ContainsKey(flag))
			{
				Flags.Remove(flag);
			}
		}

		// presentation relevant
		public bool HasViewedHelpForMachine(string machineName)
		{
			// A machine's help flag is stored under the machine name followed by "_help".
			return HasFlag(machineName + "_help");
		}

		public void SetViewedHelpForMachine(string machineName)
		{
			SetFlag(machineName + "_help");
		}

		public void PrepForSave()
		{
		}

		public void GrantWinPoints(double amount)
		{
			UpdateResource(new Resource { Name = "WinPoints", Count = amount });
		}

		/// <summary>
		/// Takes each positive Credits amount in the list off WinPoints and ignores every other
		/// entry. The balance never goes below zero: 50 WinPoints with credits of 30 and 40 would
		/// reach -20 and are set to 0.
		/// </summary>
		public void DrainWinPoints(List<Resource> resources)
		{
			if (!Resources.ContainsKey("WinPoints"))
			{
				Resources["WinPoints"] = new Resource { Name = "WinPoints", Count = 0 };
			}
			foreach (Resource resource in resources)
			{
				if (resource.Name == "Credits" && resource.Count > 0)
					Resources["WinPoints"].Count -= resource.Count;
			}
			if (Resources["WinPoints"].Count < 0)
				Resources["WinPoints"].Count = 0;
		}

        private void InvokeCreditsChanged(double oldValue, double newValue)
        {
            // Equal values raise nothing, and the null check covers the case where there are no
            // subscribers.
            if (oldValue == newValue)
                return;
            
            if (OnCreditsChanged != null)
                OnCreditsChanged(oldValue, newValue);
        }

		/// <summary>
		/// Recomputes the level in the same way as the Level property and acts only when it is
		/// above HighestGrantedLevel. A jump of several levels pays out only the current level's
		/// credit, WinPoints and VIP grants. With migrate set, the level is recorded but nothing is
		/// granted.
		/// </summary>
		public bool CheckLevelUp(bool migrate = false)
		{
			Level currentLevel = null;

			for (int i = 0; i < GameConfig.Instance.Levels.Count; i++)
			{
				if (Exp >= GameConfig.Instance.Levels[i].RequiredExp)
				{
					currentLevel = GameConfig.Instance.Levels[i];
				}
				else
				{
					break;
				}
			}
			if (currentLevel != null && currentLevel.LevelNum > HighestGrantedLevel)
			{
				if (!migrate)
				{
					UpdateResource(new Resource { Name = "Credits", Count = Level.CreditGrant });
					GrantWinPoints(Level.WinPointsGrant);
					GrantVIPPointsForLevel(currentLevel);
				}
				HighestGrantedLevel = Level.LevelNum;
				return true;
			}
			return false;
		}

		private void GrantVIPPointsForLevel(Level currentLevel)
		{
			if (GameConfig.Instance.VIPPoints == null || GameConfig.Instance.VIPPoints.Count == 0)
				return;

			// Looks for a VIP config whose Level matches the level number exactly. If none
			// matches, nothing is granted.
			VIPPointsConfig foundConfig = GameConfig.Instance.VIPPoints.Find(c => c.Level == currentLevel.LevelNum);
				
			if (foundConfig != null)
			{
				UpdateResource(new Resource { Name = "VIPPoints", Count = foundConfig.Points });
				Stats.TrackVIPPointInflow("level", foundConfig.Points);
			}
		}

		public Resource CollectBonus()
		{
			// The cooldown is measured in local time against LastCollection. For example, with a
			// 240-minute duration and a last collection three hours ago, the method returns null
			// and grants nothing.
			if (DateTime.Now - LastCollection > TimeSpan.FromMinutes(DailyBonusMinuteDuration))
			{
				// The payout is the current level's DailyBonus plus DailyBonusCreditBuff. It goes
				// through UpdateResource, so the credits event fires, and the granted Resource is
				// returned to the caller.
				var resource = new Resource { Name = "Credits", Count = Level.DailyBonus + DailyBonusCreditBuff };
				UpdateResource(resource);
				LastCollection = DateTime.Now;
				return resource;
			}
			return null;
		}

		//* This is to store dates that we may need later.
		public DateTime? GetDate(string key)
		{
			// Returns null rather than throwing when the key is absent.
			if (Dates.ContainsKey(key))
				return Dates[key];
			return null;
		}

		public void SetDate(string key, DateTime date)
		{
			Dates[key] = date;
		}

		public User ToSerializableCopy()
		{
			// MemberwiseClone is shallow, so the copy shares every dictionary, list and nested
			// object with this user. Only the copy's LastBundleConfig is cleared; the original
			// keeps its own.
			var copy = MemberwiseClone() as User;
			copy.LastBundleConfig = null;
			return copy;
		}
	}
}
