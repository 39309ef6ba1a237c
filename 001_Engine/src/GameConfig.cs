/*
 * Loads the game-wide settings from a binary Excel workbook and answers lookups over them.
 * LoadConfig reads every sheet into a fresh GameConfig through ReadSheet, which splits a trailing
 * "_N" off the sheet name as a variant number and routes the sheet to a plain table, a variant
 * slot of an ExperimentalConfig, or the name/value settings. ReadTable maps each row onto an
 * object by header name through reflection, and ConvertCell parses each cell. The loaded values
 * are then copied onto the receiving object. Lookups such as CalculateLevelForExp and
 * GetMachineLevelForXP read the Current data of the variant configs, and DefaultMinBet also
 * depends on the values given to SetExperimentValues.
 */
using Excel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Engine.Config;

namespace Engine
{
	/// <summary>
	/// The game-wide settings read from the Game workbook (Game.bytes). Every sheet but "Managed" (name/value rows)
	/// is a table whose first row names the properties of its rows; a sheet named "Levels_2" holds variant 2 of
	/// "Levels", selected with LevelVariants.SetVariant(2).
	/// </summary>
	public class GameConfig : BaseConfig
	{
		/// <summary>
		/// Created on the first read of Instance and reused afterwards.
		/// </summary>
		static GameConfig instance;

		public static GameConfig Instance
		{
			get
			{
				if (instance == null)
					instance = new GameConfig();
				return instance;
			}
		}

		public GameConfig()
		{
			ManagedGameConfig = new ManagedGameConfig();
			LevelVariants = new ExperimentalConfig<List<Level>>();
			MachineLevelVariants = new ExperimentalConfig<List<MachineLevel>>();
			MachineBetVariants = new ExperimentalConfig<List<MachineBet>>();
			WheelRewardPayoutVariants = new ExperimentalConfig<List<WheelRewardPayout>>();
			WheelFTUEVariants = new ExperimentalConfig<List<WheelFTUEConfig>>();
			AchievementVariants = new ExperimentalConfig<List<Achievement>>();
			AchievementGroupRewardVariants = new ExperimentalConfig<List<AchievementGroupReward>>();
			Bets = new List<Bet>();
			WheelRewards = new List<WheelReward>();
			VIPPoints = new List<VIPPointsConfig>();
			ProgressiveJackpotConfigs = new List<ProgressiveJackpotConfig>();
			TournamentConfigs = new List<TournamentConfig>();
			Quests = new List<Quest>();
			DisplayStrings = new Dictionary<string, string>();
			experimentValues = new Dictionary<string, int>();
		}

		Dictionary<string, int> experimentValues;

		public bool Loaded { get; private set; }
		public ManagedGameConfig ManagedGameConfig { get; private set; }

		public ExperimentalConfig<List<Level>> LevelVariants { get; private set; }
		public ExperimentalConfig<List<MachineLevel>> MachineLevelVariants { get; private set; }
		public ExperimentalConfig<List<MachineBet>> MachineBetVariants { get; private set; }
		public ExperimentalConfig<List<WheelRewardPayout>> WheelRewardPayoutVariants { get; private set; }
		public ExperimentalConfig<List<WheelFTUEConfig>> WheelFTUEVariants { get; private set; }
		public ExperimentalConfig<List<Achievement>> AchievementVariants { get; private set; }
		public ExperimentalConfig<List<AchievementGroupReward>> AchievementGroupRewardVariants { get; private set; }

		public List<Level> Levels { get { return LevelVariants.Current; } }
		public List<MachineLevel> MachineLevels { get { return MachineLevelVariants.Current; } }
		public List<MachineBet> MachineBets { get { return MachineBetVariants.Current; } }
		public List<WheelRewardPayout> WheelRewardPayouts { get { return WheelRewardPayoutVariants.Current; } }
		public List<WheelFTUEConfig> WheelFTUE { get { return WheelFTUEVariants.Current; } }
		public List<Achievement> Achievements { get { return AchievementVariants.Current; } }
		public List<AchievementGroupReward> AchievementGroupRewards { get { return AchievementGroupRewardVariants.Current; } }

		public List<Bet> Bets { get; private set; }
		public List<WheelReward> WheelRewards { get; private set; }
		public List<VIPPointsConfig> VIPPoints { get; private set; }
		public List<ProgressiveJackpotConfig> ProgressiveJackpotConfigs { get; private set; }
		public List<TournamentConfig> TournamentConfigs { get; private set; }
		public List<Quest> Quests { get; private set; }
		public Dictionary<string, string> DisplayStrings { get; private set; }

		public void LoadConfig(Stream fileStream)
		{
			// Reading into a separate object means that if the workbook throws partway, this
			// object keeps its previous data, because the copy below never runs.
			GameConfig loaded = new GameConfig();
			using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
			{
				do
				{
					loaded.ReadSheet(excelReader);
				} while (excelReader.NextResult());
			}

			// Every public property with a setter is copied, private setters included, so the
			// computed getters such as Levels follow automatically; experimentValues is a field,
			// so experiment values set earlier survive a reload.
			foreach (PropertyInfo prop in typeof(GameConfig).GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (prop.CanWrite)
					prop.SetValue(this, prop.GetValue(loaded, null), null);
			}
			// Must follow the copy loop, which copies Loaded as false from the fresh object.
			Loaded = true;
		}

		void ReadSheet(IExcelDataReader excelReader)
		{
			string sheet = excelReader.Name;
			int variant = 0;
			// "Levels_2" gives split 6 and variant 2 with sheet "Levels"; "Wheel_Rewards" fails
			// the parse, so TryParse leaves variant 0 and the name stays whole; a name starting
			// with "_" is never split.
			int split = sheet.LastIndexOf('_');
			if (split > 0 && int.TryParse(sheet.Substring(split + 1), out variant))
				sheet = sheet.Substring(0, split);

			switch (sheet)
			{
			case "Managed":
				PopulateMultiVariantMachineConfig(excelReader, variant, ManagedGameConfig);
				break;
			case "Levels":
				SetVariantData(LevelVariants, variant, ReadTable<Level>(excelReader));
				break;
			case "MachineLevels":
				SetVariantData(MachineLevelVariants, variant, ReadTable<MachineLevel>(excelReader));
				break;
			case "MachineBets":
				// Flat rows are grouped per machine, keeping first-appearance and row order: rows
				// (A,1,1), (A,5,3), (B,2,1) give A with two bets and B with one.
				SetVariantData(MachineBetVariants, variant, ReadTable<MachineBetRow>(excelReader)
					.GroupBy(r => r.Name)
					.Select(g => new MachineBet { Name = g.Key, Bets = g.Select(r => new Bet { BetAmount = r.BetAmount, MinLevel = r.MinLevel }).ToList() })
					.ToList());
				break;
			case "WheelRewardPayouts":
				SetVariantData(WheelRewardPayoutVariants, variant, ReadTable<WheelRewardPayout>(excelReader));
				break;
			case "WheelFTUE":
				SetVariantData(WheelFTUEVariants, variant, ReadTable<WheelFTUEConfig>(excelReader));
				break;
			case "Achievements":
				SetVariantData(AchievementVariants, variant, ReadTable<Achievement>(excelReader));
				break;
			case "AchievementGroupRewards":
				SetVariantData(AchievementGroupRewardVariants, variant, ReadTable<AchievementGroupReward>(excelReader));
				break;
			case "Bets":
				// Plain tables take no variant, so a sheet such as "Bets_1" also lands here and
				// replaces whatever an earlier "Bets" sheet loaded.
				Bets = ReadTable<Bet>(excelReader);
				break;
			case "WheelRewards":
				WheelRewards = ReadTable<WheelReward>(excelReader);
				break;
			case "VIPPoints":
				VIPPoints = ReadTable<VIPPointsConfig>(excelReader);
				break;
			case "ProgressiveJackpots":
				ProgressiveJackpotConfigs = ReadTable<ProgressiveJackpotConfig>(excelReader);
				break;
			case "Tournaments":
				TournamentConfigs = ReadTable<TournamentConfig>(excelReader);
				break;
			case "Quests":
				Quests = ReadTable<Quest>(excelReader);
				break;
			case "DisplayStrings":
				// A later row with the same Id overwrites the earlier text.
				foreach (DisplayStringRow row in ReadTable<DisplayStringRow>(excelReader))
					DisplayStrings[row.Id] = row.Text;
				break;
			}
		}

		class MachineBetRow
		{
			public string Name { get; set; }
			public double BetAmount { get; set; }
			public int MinLevel { get; set; }
		}

		class DisplayStringRow
		{
			public string Id { get; set; }
			public string Text { get; set; }
		}

		static void SetVariantData<T>(ExperimentalConfig<List<T>> config, int variant, List<T> data) where T : class
		{
			// Pads with nulls so the slot exists: loading only "Levels_2" leaves ConfigData as
			// [null, null, data].
			while (config.ConfigData.Count <= variant)
				config.ConfigData.Add(null);
			config.ConfigData[variant] = data;
		}

		/// <summary>
		/// Reads the rows of a sheet whose first row names the properties. A name that repeats fills an array
		/// property in column order; on a WheelRewardPayout a WheelRewardType name fills its RewardMap.
		/// </summary>
		internal static List<T> ReadTable<T>(IExcelDataReader excelReader) where T : new()
		{
			List<T> rows = new List<T>();
			// An empty sheet yields an empty list.
			if (!excelReader.Read())
				return rows;

			string[] header = new string[excelReader.FieldCount];
			for (int i = 0; i < header.Length; i++)
				header[i] = excelReader.GetString(i);

			while (excelReader.Read())
			{
				// A row with a blank first column is skipped entirely, even when its other cells
				// are filled.
				if (excelReader.IsDBNull(0))
					continue;

				T row = new T();
				Dictionary<string, List<object>> arrays = new Dictionary<string, List<object>>();
				for (int i = 0; i < header.Length; i++)
				{
					// Blank headers and empty cells leave the property at the value that new T()
					// gave it.
					if (string.IsNullOrEmpty(header[i]) || excelReader.IsDBNull(i))
						continue;

					// The header must match a public property name exactly, case included.
					PropertyInfo prop = typeof(T).GetProperty(header[i]);
					if (prop == null)
					{
						// Unmatched columns are ignored except on WheelRewardPayout rows, where a
						// header naming a WheelRewardType member adds that reward's number to
						// RewardMap, created on first use.
						WheelRewardPayout payout = row as WheelRewardPayout;
						if (payout != null && Enum.IsDefined(typeof(WheelRewardType), header[i]))
						{
							if (payout.RewardMap == null)
								payout.RewardMap = new Dictionary<WheelRewardType, double>();
							payout.RewardMap[(WheelRewardType)Enum.Parse(typeof(WheelRewardType), header[i])] = excelReader.GetDouble(i);
						}
						continue;
					}

					// Repeated headers collect into one array in column order; headers RequiredXP
					// ×3 with cells 100, 250 and blank give [100, 250], since the blank cell is
					// skipped and later values shift down.
					if (prop.PropertyType.IsArray)
					{
						if (!arrays.ContainsKey(prop.Name))
							arrays[prop.Name] = new List<object>();
						arrays[prop.Name].Add(ConvertCell(excelReader.GetString(i), prop.PropertyType.GetElementType()));
					}
					else
					{
						prop.SetValue(row, ConvertCell(excelReader.GetString(i), prop.PropertyType), null);
					}
				}

				foreach (KeyValuePair<string, List<object>> array in arrays)
				{
					PropertyInfo prop = typeof(T).GetProperty(array.Key);
					// A typed array is built because a List of object cannot be assigned to an
					// array property.
					Array values = Array.CreateInstance(prop.PropertyType.GetElementType(), array.Value.Count);
					for (int i = 0; i < values.Length; i++)
						values.SetValue(array.Value[i], i);
					prop.SetValue(row, values, null);
				}
				rows.Add(row);
			}
			return rows;
		}

		static object ConvertCell(string text, Type type)
		{
			// Enum names must match exactly; unknown text makes Enum.Parse throw.
			if (type.IsEnum)
				return Enum.Parse(type, text);
			// "1" or "true" in any letter case read as true; anything else is false.
			if (type == typeof(bool))
				return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
			// The invariant culture makes "1.5" parse the same whatever the device's locale.
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>The ConfigVersion that the workbook's "Managed" sheet carries, without loading the rest.</summary>
		public static int FindVersionNumber(Stream fileStream)
		{
			return FindVersionNumber(fileStream, "Managed");
		}

		internal static int FindVersionNumber(Stream fileStream, string sheet)
		{
			using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
			{
				do
				{
					// Inside do-while, continue runs the NextResult condition, so this moves on to
					// the next sheet.
					if (excelReader.Name != sheet)
						continue;
					while (excelReader.Read())
					{
						// The first row whose first cell reads ConfigVersion decides; a missing
						// sheet or row returns 0.
						if (excelReader.GetString(0) == "ConfigVersion")
							return excelReader.GetInt32(1);
					}
				} while (excelReader.NextResult());
			}
			return 0;
		}

		public void SetExperimentValues(Dictionary<string, int> experiments)
		{
			// Replaces the previous dictionary with the one passed in, which is kept rather than
			// copied.
			experimentValues = experiments;
		}

		public double CalculateLuck(User user, int experiment)
		{
			Level level = user.Level;
			if (level == null)
				return 0;
			// Experiment 1 uses LevelLuckFactor1; every other number uses LevelLuckFactor, and a
			// user without a level gets 0.
			return experiment == 1 ? level.LevelLuckFactor1 : level.LevelLuckFactor;
		}

		/// <summary>Whether a machine opens at its smallest bet: the StartingBet of the ProgressiveEconomy
		/// variant (StartingBet0, StartingBet1), else StartingBet, reads "Min".</summary>
		public bool DefaultMinBet()
		{
			int variant;
			// A missing key leaves variant 0, so a user outside the experiment reads StartingBet0;
			// variant 2 gives null and falls back to StartingBet.
			experimentValues.TryGetValue("ProgressiveEconomy", out variant);
			string startingBet = variant == 0 ? ManagedGameConfig.StartingBet0 : variant == 1 ? ManagedGameConfig.StartingBet1 : null;
			return (startingBet ?? ManagedGameConfig.StartingBet) == "Min";
		}

		public Level HighestLevel()
		{
			// An empty Levels list makes Last throw.
			return Levels.Last();
		}

		public LevelWithPercentage CalculateLevelForExp(double exp)
		{
			// Keeps the last index whose RequiredExp is reached, and exp below every threshold
			// stays at index 0.
			int index = 0;
			for (int i = 0; i < Levels.Count; i++)
			{
				if (exp >= Levels[i].RequiredExp)
					index = i;
			}

			Level level = Levels[index];
			float percent = 1f;
			// With RequiredExp 0, 100, 300 and exp 150, index is 1 and percent (150-100)/200 =
			// 0.25; the top level reports 1, and equal thresholds report 0.
			if (index + 1 < Levels.Count)
			{
				double span = Levels[index + 1].RequiredExp - level.RequiredExp;
				percent = span > 0 ? (float)((exp - level.RequiredExp) / span) : 0f;
			}
			return new LevelWithPercentage { Level = level, Percent = percent };
		}

		public List<Bet> GetBetsForLevel(int level)
		{
			// Every bet whose MinLevel is reached, in sheet order.
			return Bets.Where(b => b.MinLevel <= level).ToList();
		}

		/// <summary>Machine levels are numbered from 1; the XP a level needs depends on the machine's rarity.</summary>
		public MachineLevel GetMachineLevelForXP(double xp, int rarity)
		{
			// Starts at the first row, so xp below every threshold still returns it; an empty list
			// throws.
			MachineLevel result = MachineLevels[0];
			foreach (MachineLevel level in MachineLevels)
			{
				// Rarity picks the XP column, clamped to the array: rarity 1 uses column 0, rarity
				// 0 or below also 0, and rarity 5 with three columns uses column 2.
				int index = Math.Min(Math.Max(rarity - 1, 0), level.RequiredXP.Length - 1);
				if (xp >= level.RequiredXP[index])
					result = level;
			}
			return result;
		}

		public static string GetMachineXPResourceKey(string machineName)
		{
			// The user resource under this key holds the machine's XP, as GetMachineXP reads it.
			return "MachineXP_" + machineName;
		}

		public static string GetMachineXPResourceKey(BundleDescription bundle)
		{
			return GetMachineXPResourceKey(bundle.Name);
		}

		public static double GetMachineXP(BundleDescription bundle, User user)
		{
			return user.GetResource(GetMachineXPResourceKey(bundle)).Count;
		}

		public int NumberOfXpDoobers(int levelNum, double expAmount)
		{
			Level level = Levels.FirstOrDefault(l => l.LevelNum == levelNum);
			// An unknown level or a multiplier of zero or below divides by 1.
			double perDoober = level != null && level.ExpSpinMultiplier > 0 ? level.ExpSpinMultiplier : 1;
			// Multiplier 50 and 120 exp give ceil(2.4) = 3; the result is clamped to 1..30, so 0
			// exp still gives 1.
			return (int)Math.Max(1, Math.Min(30, Math.Ceiling(expAmount / perDoober)));
		}

		/// <summary>Achievements of the groups that are open to the user (the first group, and each group whose
		/// previous group is complete) that the user has not completed yet.</summary>
		public List<Achievement> GetActiveAchievements(User user, int groupId = 0)
		{
			// The current variant may have no achievements table, which yields an empty list.
			if (Achievements == null)
				return new List<Achievement>();
			// The smallest Group number is always open.
			int firstGroup = Achievements.Count > 0 ? Achievements.Min(a => a.Group) : 0;
			// groupId 0 means every group; group G opens once the user holds the completion key of
			// group G-1, so completion is judged by the key's presence alone.
			return Achievements.Where(a => (groupId == 0 || a.Group == groupId)
					&& (a.Group == firstGroup || user.Resources.ContainsKey(Achievement.GetGroupCompletionKey(a.Group - 1)))
					&& !user.Resources.ContainsKey(a.GetCompletionKey()))
				.ToList();
		}

		public Quest GetQuest(string name)
		{
			return Quests.FirstOrDefault(q => q.Name == name);
		}

		public string GetDisplayString(string id)
		{
			string text;
			// A missing id falls back to the id itself.
			return DisplayStrings.TryGetValue(id, out text) ? text : id;
		}

		public bool HasTournamentConfigForMachine(string machineName)
		{
			return GetTournamentConfigForMachine(machineName) != null;
		}

		public TournamentConfig GetTournamentConfigForMachine(string machineName)
		{
			// The first config whose Id equals the machine name wins.
			return TournamentConfigs.FirstOrDefault(t => t.Id == machineName);
		}

		public bool HasProgressiveConfigForMachine(string machineName)
		{
			return GetProgressiveConfigForMachine(machineName) != null;
		}

		public ProgressiveJackpotConfig GetProgressiveConfigForMachine(string machineName)
		{
			return ProgressiveJackpotConfigs.FirstOrDefault(p => p.Id == machineName);
		}
	}
}
