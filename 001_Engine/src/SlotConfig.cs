/*
 * Builds a slot machine's configuration from a binary Excel workbook. It walks the worksheets in
 * workbook order and sends each one, by sheet name, to a parser that fills the symbol,
 * reel-weight, payline, payout, bet, sound and resource tables. Many parsers resolve symbol names
 * through Symbols and size their tables by ReelCount and VisibleSymbolsPerReel. So the "Symbols"
 * sheet and the sheet that sets those counts must come before any sheet that uses them. Most
 * parsers skip a header row and read to the sheet's end. Once loaded, GetBetsForLevel,
 * GetWinSound, ResetSymbolHitCounts and IsManaged query the stored data.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Excel;
using System.IO;
using System.Linq;

namespace Engine
{
	/// <summary>
	/// Machine configuration whose contents are filled entirely by the constructor from the
	/// workbook stream; the collection members stay null when their sheet is absent.
	/// </summary>
	public class SlotConfig : MachineConfig
	{
		/// <summary>
		/// Reads every sheet of the stream inside one reader; parse failures such as a bad cast or
		/// a failed int.Parse propagate out of the constructor.
		/// </summary>
		public SlotConfig(Stream fileStream)
		{			
			// Created before any sheet is read because CheckForSpecialConfigEntry appends to it
			// rather than creating it.
			symbolBG = new List<string>();
			// Default divisor, kept unless a sheet sets the property.
			ManagedFreespinBucketDivisor = 1;
			using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream, ReadOption.Strict)) {
				// do/while so the first sheet is handled before NextResult advances to the next
				// one.
				do {
					switch (excelReader.Name) {
					case "Machine":
						PopulateMachineConfig (excelReader);
						// Runs after the "Machine" sheet because it reads PaylineLayout, ReelCount
						// and VisibleSymbolsPerReel.
						CheckPaylineLayout ();
						break;
					case "Bets":
						PopulateBets (excelReader);
						break;
					case "Symbols":
						PopulateSymbols (excelReader);
						break;
					case "PaytableLayout":
						PopulatePaytableLayout (excelReader);
						break;
					case "ReelLayout":
						PopulateReelLayout (excelReader);
						break;
					case "PayLines":
						// With "All" the paylines were already generated by CheckPaylineLayout, so
						// this sheet is ignored.
						if (PaylineLayout != "All") {
							PopulatePaylines (excelReader);
						}
						break;
					case "Rewards":
						PopulateRewardTable (excelReader);
						break;
					case "Anticipation":
						PopulateAnticipationTable (excelReader);
						break;
					case "Sounds":
						PopulateSoundTable (excelReader);
						break;
					case "Managed":
						PopulateExperienceTable (excelReader);
						break;
					case "ChanceOfResourceGrant":
						PopulateResourceGrantTable (excelReader);
						break;		
					case "ResourceGrantLootTable":
						PopulateLootTable (excelReader);
						break;
					case "ResourceTrades":
						PopulateResourceTrades (excelReader);
						break;
					case "ConditionalResourceGrants":
						PopulateConditionalGrants (excelReader);
						break;
					case "MechanicWeights":
						PopulateMechanicWeights (excelReader);
						break;
					case "SuperSymbol":
						PopulateSuperSymbol(excelReader);
						break;
					case "SuperSymbolPlacements":
						PopulateSuperSymbolPlacements(excelReader);
						break;
					case "SuperSymbolWeights":
						PopulateSuperSymbolWeights(excelReader);
						break;
					// Recognised but not parsed; sheets with unlisted names also fall through and
					// are ignored.
					case "Bonus":
						break;
					}
				} while(excelReader.NextResult ());
			}
		}

		/// <summary>
		/// Filled from the "Managed" sheet; null if that sheet is absent.
		/// </summary>
		public List<SpinResultWeights> SpinResultWeights;
		/// <summary>
		/// Starts as an empty layout so MechanicWeights is never null even without a
		/// "MechanicWeights" sheet.
		/// </summary>
		private WeightedMachineLayout mechanicWeights = new WeightedMachineLayout ();

		// Normal Configuration
		public string Name { get; set; }
		public int MinLevel { get; set; }
		public double MinBet { get; set; }
		public string BetResource { get; set; }
		public bool ScalingBet { get; set; }
		public bool AutoSpin { get; set; }
		public double BigWinThreshold { get; set; }
		public double MegaWinThreshold { get; set; }
		public double UltraWinThreshold { get; set; }
		public string StickyPattern { get; set; }
		public string StickyClearPattern { get; set; }
		public string FTUEBonusType { get; set; }
		public string PaylineLayout { get; set; }
		public string PayoutType { get; set; }
		public bool HighRoller { get; set; }
		public bool GrantMachineXP { get; set; }
		public int MachineRarity { get; set; }
		public string BalanceType { get; set; }
		public double HelpDialogMultiplier { get; set; }
		public bool DisableWildOnlyPayouts { get; set; }
		public int ReelCount { get; set; }
		public int VisibleSymbolsPerReel { get; set; }
		public string BackgroundScene { get; set; }
		public string ForegroundUISet { get; set; }
		public string BackgroundAudio { get; set; }
		public string SpinPattern { get; set; }
		/// <summary>
		/// Set to 1 in the constructor before any sheet is read.
		/// </summary>
		public int ManagedFreespinBucketDivisor { get; set; }
		public float SpinTimeBeforeFirstStop { get; set; }
		public float SpinTimeBetweenEachStop { get; set; }
		public float AccelerationTime { get; set; }
		public float DecelerationTime { get; set; }
		public float SpinningSpeed { get; set; }
		public string SpinSound { get; set; }
		public string StopSound { get; set; }
		public bool AvoidEdgeWilds { get; set; }
		public string AnticipationSpinSound { get; set;}
		public float AnticiationSpinTimeBetweenEachStop { get; set; }
		public float AnticipationDecelerationTime { get; set; }
		public float AnticipationSpinningSpeed { get; set; }
		public string FreespinTransition { get; set; }
		public double ManagedAnyWinThreshold { get; set; }
		public double ManagedBigWinThreshold { get; set; }
		public double ManagedBonusThreshold { get; set; }
		public double ManagedFreeSpinThreshold { get; set; }
		public double ManagedDownIncrement { get; set; }
		public double ManagedNeutralIncrement { get; set; }
		public double ManagedUpIncrement { get; set; }

		/// <summary>
		/// Backing lists stay null until their sheet is parsed, so the matching properties return
		/// null for a missing sheet.
		/// </summary>
		List<Symbol> symbols;
		private List<SuperSymbol> superSymbols;
		List<string> symbolBG;
		WeightedMachineLayout layout;
		List<Payline> paylines;
		List<Payout> payouts;
		List<Anticipation> anticipation;

		public List<Symbol> Symbols { 
			get { 
				return symbols; 
			} 
		}

		public List<SuperSymbol> SuperSymbols { 
			get { 
				return superSymbols; 
			} 
		}

		public List<string> SymbolBG { 
			get { 
				return symbolBG; 
			} 
		}
		public WeightedMachineLayout Layout {
			get {
				return layout;
			}
		}
		public WeightedMachineLayout MechanicWeights {
			get {
				return mechanicWeights;
			}
		}
		public List<Payline> Paylines { 
			get { 
				return paylines; 
			} 
		}

		public List<Payout> Payouts { 
			get { 
				return payouts; 
			} 
		}

		public List<Anticipation> Anticipation {
			get {
				return anticipation;
			}
		}

		public List<WinSound> WinSounds { get; set; }
		public List<PaytableEntry> PaytableLayout { get; set; }
		/// <summary>
		/// Ordering matters: GetBetsForLevel stops at the first bet whose MinLevel exceeds the
		/// level.
		/// </summary>
		public List<Bet> Bets { get; private set; }
		public List<WeightedResource> ChanceOfResourceGrant;
		public List<WeightedResource> ResourceGrantLootTable;
		public List<ResourceTrade> ResourceTrades;
		public List<ConditionalResourceGrant> ConditionalGrants;


		/// <summary>
		/// Generates every line that picks exactly one row per reel, giving VisibleSymbolsPerReel
		/// to the power ReelCount paylines. For example, 5 reels of 3 rows give 3^5 = 243 lines.
		/// </summary>
		void CheckPaylineLayout() {
			if (PaylineLayout == "All") {
				paylines = new List<Payline> ();
				// Starts with an all-false mask of ReelCount columns, each VisibleSymbolsPerReel
				// cells tall.
				MachineMask mask = new MachineMask ();
				for (int i = 0; i < ReelCount; i++) {
					ReelMask reelMask = new ReelMask ();
					for (int j = 0; j < VisibleSymbolsPerReel; j++) {
						reelMask.Add (false);
					}
					mask.Add (reelMask);
				}
				BuildPaylineMask (0, mask, paylines);
			}
		}

		/// <summary>
		/// Depth-first recursion over reels: for each row of the current reel it marks that row
		/// alone and recurses to the next reel. Once reelNumber reaches ReelCount the mask is
		/// complete and becomes a payline. With ReelCount 0 exactly one payline with an empty mask
		/// is produced.
		/// </summary>
		void BuildPaylineMask(int reelNumber, MachineMask mask, List<Payline> paylines) {
			if (reelNumber == ReelCount) {
				Payline line = new Payline (ReelCount, VisibleSymbolsPerReel);
				line.Mask = mask;
				paylines.Add (line);
			} else {
				for (int i = 0; i < VisibleSymbolsPerReel; i++) {
					// Deep copy per branch, because sibling branches would otherwise overwrite the
					// same mask that earlier paylines already hold.
					MachineMask newMask = new MachineMask ();
					for (int j = 0; j < mask.Count; j++) {
						ReelMask reelMask = new ReelMask ();
						for (int k = 0; k < mask [j].Count; k++) {
							reelMask.Add (mask [j] [k]);
						}
						newMask.Add (reelMask);
					}

					for (int j = 0; j < VisibleSymbolsPerReel; j++) {
						if (i == j) {
							newMask [reelNumber] [j] = true;
						} else {
							newMask [reelNumber] [j] = false;
						}
					}
					BuildPaylineMask (reelNumber + 1, newMask, paylines);
				}
			}
		}

		/// <summary>
		/// Skips the header, drops rows with a negative amount or level, and collapses consecutive
		/// rows with equal BetAmount, keeping the first. For example, amounts 1, 1, 2, 1 yield 1,
		/// 2, 1.
		/// </summary>
		void PopulateBets(IExcelDataReader excelReader) {
			Bets = new List<Bet> ();
			Bet lastBet = null; 
			Bet newBet = null;
			excelReader.Read ();
			while (excelReader.Read()) {
				newBet = new Bet () { BetAmount = excelReader.GetDouble (0), MinLevel = excelReader.GetInt32 (1) };

				if( newBet.BetAmount < 0 || newBet.MinLevel < 0 ) {
					continue;
				}

				if (lastBet == null || lastBet.BetAmount != newBet.BetAmount)
					Bets.Add (newBet);
				// Updated even when the bet was not added, so each row is compared with the row
				// directly above it.
				lastBet = newBet;
			}
		}

		/// <summary>
		/// Replaces the list wholesale; callers must supply it ordered by MinLevel for
		/// GetBetsForLevel to behave.
		/// </summary>
		public void OverrideBets(List<Bet> bets) {
			Bets = bets;
		}

		/// <summary>
		/// Returns the leading run of bets whose MinLevel is at most level. For MinLevels 1, 5, 3
		/// and level 4 it returns only the first bet, since the scan stops at 5. A null Bets list
		/// gives an empty result.
		/// </summary>
		public List<Bet> GetBetsForLevel(int level) {
			List<Bet> bets = new List<Bet> ();
			if (Bets == null) return bets;
			foreach (Bet bet in Bets) {
				if (bet.MinLevel > level) {
					break;
				}
				bets.Add (bet);
			}
			return bets;
		}
			
		/// <summary>
		/// Each row becomes a "Loot" entry with count from column 0 and weight from column 1; rows
		/// with a blank first cell are skipped.
		/// </summary>
		void PopulateResourceGrantTable(IExcelDataReader excelReader) {
			ChanceOfResourceGrant = new List<WeightedResource> ();
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!excelReader.IsDBNull(0)) {
					ChanceOfResourceGrant.Add (new WeightedResource () { 
						Name = "Loot",
						Count = excelReader.GetInt32(0),
						Weight = excelReader.GetDouble(1)							
					});
				}
			}
		}

		/// <summary>
		/// Columns: resource name, count, weight; rows with a blank first cell are skipped.
		/// </summary>
		void PopulateLootTable(IExcelDataReader excelReader) {
			ResourceGrantLootTable = new List<WeightedResource> ();
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!excelReader.IsDBNull(0)) {
					ResourceGrantLootTable.Add (new WeightedResource () { 
						Name = excelReader.GetString(0),
						Count = excelReader.GetInt32(1),
						Weight = excelReader.GetDouble(2)							
					});
				}
			}
		}

		/// <summary>
		/// Builds one weighted list per reel; each row names a symbol in column 0 and gives its
		/// weight for reel i in column 1+i. A name not found in Symbols yields a null Symbol entry
		/// rather than an error.
		/// </summary>
		void PopulateMechanicWeights(IExcelDataReader excelReader) {
			mechanicWeights = new WeightedMachineLayout ();
			for (int i = 0; i < ReelCount; i++) {
				mechanicWeights.Add (new WeightedReelLayout ());
			}
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!excelReader.IsDBNull(0)) {
					Symbol symbol = Symbols.Find (s => s.Name == excelReader.GetString (0));
					for (int i = 0; i < ReelCount; i++) {
						mechanicWeights [i].Add (new WeightedSymbol () { Symbol = symbol, BaseWeight = excelReader.GetInt32 (1 + i) });
					}
				}
			}
		}
			
		/// <summary>
		/// Each non-blank row is handed to the SuperSymbol constructor with the reader positioned
		/// on it.
		/// </summary>
		void PopulateSuperSymbol(IExcelDataReader excelReader) {
			superSymbols = new List<SuperSymbol>();
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!excelReader.IsDBNull(0)) {
					superSymbols.Add(new SuperSymbol(excelReader));
				}
			}

		}
			
		/// <summary>
		/// The sheet holds blocks. Each block is a size label row, a header row, then weight rows
		/// until a row with a blank first cell. The block replaces the ReelWeights of the
		/// SuperSymbol of that size, and a later block of the same size replaces an earlier one.
		/// Requires the "SuperSymbol" sheet to have been read first.
		/// </summary>
		void PopulateSuperSymbolPlacements(IExcelDataReader excelReader) {
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!excelReader.IsDBNull(0)) {
					string sizeStr = excelReader.GetString (0);
					// Takes the first run of digits, so "3x3" gives 3; a label with no digits
					// makes int.Parse throw.
					int size = int.Parse (Regex.Match (sizeStr, @"\d+").Value);
					if (size != 2 && size != 3) {
						throw new Exception ("Invalid SuperSymbol size: " + size);
					}
					SuperSymbol baseConfig = superSymbols.FirstOrDefault (s => s.Size == size);
					if (baseConfig == null) {
						throw new Exception ("No SuperSymbol base config found for size: " + size);
					}
					// Local that shares the field's name; the MechanicWeights field is left
					// untouched.
					WeightedMachineLayout mechanicWeights = new WeightedMachineLayout();
					for (int i = 0; i < ReelCount; i++) {
						mechanicWeights.Add (new WeightedReelLayout ());
					}
					// Skips the block's header row.
					excelReader.Read ();
					while (excelReader.Read ()) {
						if (!excelReader.IsDBNull (0)) {
							for (int i = 0; i < ReelCount; i++) {
								// Entries carry no symbol; only their position and weight per reel
								// are meaningful.
								mechanicWeights [i].Add (new WeightedSymbol () { Symbol = null, BaseWeight = excelReader.GetInt32 (1 + i) });
							}
						}
						else
							break;
					}
					baseConfig.ReelWeights = mechanicWeights;
				}
			}

		}

		/// <summary>
		/// Same block layout as the placements sheet, but column 0 names a symbol, and the result
		/// is stored as the SymbolWeights of the SuperSymbol of that size.
		/// </summary>
		void PopulateSuperSymbolWeights (IExcelDataReader excelReader) {
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!excelReader.IsDBNull(0)) {
					string sizeStr = excelReader.GetString (0);
					int size = int.Parse (Regex.Match (sizeStr, @"\d+").Value);
					if (size != 2 && size != 3) {
						throw new Exception ("Invalid SuperSymbol size: " + size);
					}
					SuperSymbol baseConfig = superSymbols.FirstOrDefault (s => s.Size == size);
					if (baseConfig == null) {
						throw new Exception ("No SuperSymbol base config found for size: " + size);
					}
					WeightedMachineLayout mechanicWeights = new WeightedMachineLayout();
					for (int i = 0; i < ReelCount; i++) {
						mechanicWeights.Add (new WeightedReelLayout ());
					}
					excelReader.Read ();
					while (excelReader.Read ()) {
						if (!excelReader.IsDBNull (0)) {
							Symbol symbol = Symbols.Find (s => s.Name == excelReader.GetString (0));
							for (int i = 0; i < ReelCount; i++) {
								mechanicWeights [i].Add (new WeightedSymbol () { Symbol = symbol, BaseWeight = excelReader.GetInt32 (1 + i) });
							}
						}
						else
							break;
					}
					baseConfig.SymbolWeights = mechanicWeights;
				}
			}
		}

		/// <summary>
		/// Columns 0-1 give the source resource name and count, columns 2-3 the resulting resource.
		/// </summary>
		void PopulateResourceTrades(IExcelDataReader excelReader) {
			ResourceTrades = new List<ResourceTrade> ();
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!excelReader.IsDBNull(0)) {
					ResourceTrades.Add (new ResourceTrade () { 
						SourceResource = new Resource { 
							Name = excelReader.GetString(0), 
							Count = excelReader.GetDouble(1)
						},
						ResultResource = new Resource { 
							Name = excelReader.GetString(2), 
							Count = excelReader.GetDouble(3)
						}
					});
				}
			}
		}

		/// <summary>
		/// Same four columns as ResourceTrades plus a Scaling flag in column 4.
		/// </summary>
		void PopulateConditionalGrants(IExcelDataReader excelReader) {
			ConditionalGrants = new List<ConditionalResourceGrant> ();
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!excelReader.IsDBNull(0)) {
					ConditionalGrants.Add (new ConditionalResourceGrant () { 
						SourceResource = new Resource { 
							Name = excelReader.GetString(0), 
							Count = excelReader.GetDouble(1)
						},
						ResultResource = new Resource { 
							Name = excelReader.GetString(2), 
							Count = excelReader.GetDouble(3)
						},
						Scaling = excelReader.GetBoolean(4)
					});
				}
			}
		}
			
		/// <summary>
		/// Rows with a negative MinWin are skipped; column 2 lists sound names separated by colons,
		/// so "a:b" gives two names.
		/// </summary>
		void PopulateSoundTable(IExcelDataReader excelReader) {
			WinSounds = new List<WinSound> ();
			excelReader.Read ();
			while (excelReader.Read ()) {
				if (excelReader.GetDouble (0) >= 0) {
					WinSounds.Add (new WinSound () { 
						MinWin = excelReader.GetDouble (0),
						MaxWin = excelReader.GetDouble (1),
						SoundNames = excelReader.GetString(2).Split(':')
					});
				}
			}

		}


		/// <summary>
		/// Rows whose first cell is not a key of the ResultType name dictionary are ignored;
		/// columns 1-3 give the down, neutral and up weights.
		/// </summary>
		void PopulateExperienceTable(IExcelDataReader excelReader) {
			SpinResultWeights = new List<SpinResultWeights> ();
			Dictionary<string, ResultType> typeDict = new Dictionary<string, ResultType> ();
			Array vals = Enum.GetValues (typeof(ResultType));
			for (int i = 0; i < vals.Length; i++) {
				typeDict [((ResultType)i).ToString ()] = (ResultType)i;
			}
			excelReader.Read ();
			while (excelReader.Read ()) {
				if (typeDict.ContainsKey (excelReader.GetString (0))) {
					SpinResultWeights.Add (new SpinResultWeights () {
						Type = typeDict [excelReader.GetString (0)],
						DownWeight = excelReader.GetFloat (1),
						NeutralWeight = excelReader.GetFloat (2),
						UpWeight = excelReader.GetFloat (3)
					});
				}
			}

		}

		/// <summary>
		/// Column 1 selects the anticipation kind ("Line", "Scatter" or "SuperSymbol"); other kinds
		/// are ignored. SuperSymbol entries take no count.
		/// </summary>
		void PopulateAnticipationTable(IExcelDataReader excelReader) {
			anticipation = new List<Anticipation> ();
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!string.IsNullOrEmpty(excelReader.GetString(0))) {
					if (excelReader.GetString (1) == "Line") {
						anticipation.Add(new LineAnticipation {
							Symbol = Symbols.Find (s => s.Name == excelReader.GetString (0)),
							Count = excelReader.GetInt32 (2)
						});
					} else if (excelReader.GetString (1) == "Scatter") {
						anticipation.Add (new ScatterAnticipation {
							Symbol = Symbols.Find (s => s.Name == excelReader.GetString (0)),
							Count = excelReader.GetInt32 (2)
						});
					} else if (excelReader.GetString (1) == "SuperSymbol") {
						anticipation.Add (new SuperSymbolAnticipation {
							Symbol = Symbols.Find (s => s.Name == excelReader.GetString (0))
						});
					}
				}
			}
		}

		/// <summary>
		/// Column 1 selects the payout subclass; rows of any other type are dropped. Column 5 is
		/// optional and FixedPayout is false when the sheet has five or fewer columns.
		/// </summary>
		void PopulateRewardTable(IExcelDataReader excelReader) {
			payouts = new List<Payout> ();
			excelReader.Read ();
			while (excelReader.Read()) {
				if (!string.IsNullOrEmpty (excelReader.GetString (0))) {
					// The fixed-payout flag is read once and shared by every payout kind below.
					bool fixedPayout = excelReader.FieldCount > 5 ? excelReader.GetBoolean (5) : false;
					if (excelReader.GetString (1) == "Line") {
						payouts.Add (new LinePayout {
							Symbol = Symbols.Find (s => s.Name == excelReader.GetString (0)),
							Type = excelReader.GetString (1),
							Count = excelReader.GetInt32 (2),
							RewardType = excelReader.GetString (3),
							Amount = excelReader.GetDouble (4),
							FixedPayout = fixedPayout
						});
					}
					else if (excelReader.GetString (1) == "Scatter") {
						payouts.Add (new ScatterPayout {
							Symbol = Symbols.Find (s => s.Name == excelReader.GetString (0)),
							Type = excelReader.GetString (1),
							Count = excelReader.GetInt32 (2),
							RewardType = excelReader.GetString (3),
							Amount = excelReader.GetDouble (4),
							FixedPayout = fixedPayout
						});
					}
					else if (excelReader.GetString (1) == "IndependantScatter") {
						payouts.Add (new IndependantScatterPayout {
							Symbol = Symbols.Find (s => s.Name == excelReader.GetString (0)),
							Type = excelReader.GetString (1),
							Count = excelReader.GetInt32 (2),
							RewardType = excelReader.GetString (3),
							Amount = excelReader.GetDouble (4),
							FixedPayout = fixedPayout
						});
					}
				}
			}
		}

		/// <summary>
		/// No header row is skipped. A row with a positive column 0 starts a payline spanning
		/// VisibleSymbolsPerReel rows, one per visible row, where columns 1..ReelCount mark the
		/// cells on the line. Trace with 3 rows: rows A, B and C are read, the Read after C lands
		/// on D, and the outer Read moves to E. So the row after each block is skipped.
		/// </summary>
		void PopulatePaylines(IExcelDataReader excelReader) {
			paylines = new List<Payline> ();
			while (excelReader.Read ()) {
				if (excelReader.GetInt32(0) > 0) {
					Payline line = new Payline (ReelCount, VisibleSymbolsPerReel);
					for(int i = 0; i < VisibleSymbolsPerReel; i++) {
						for (int j = 0; j < ReelCount; j++) {
							if (excelReader.GetInt32 (j + 1) > 0) {
								// Mask is indexed reel first, then row.
								line.Mask[j][i] = true;
							}
						}
						excelReader.Read ();
					}
					paylines.Add (line);
				}
			}
		}

		/// <summary>
		/// Column 1 optionally names a symbol, and an empty name leaves Symbol null. The experiment
		/// and variant columns are read only when the sheet has enough columns.
		/// </summary>
		void PopulatePaytableLayout(IExcelDataReader excelReader) {
			PaytableLayout = new List<PaytableEntry>();
			excelReader.Read ();

			while (excelReader.Read ()) {
				var name = excelReader.GetString (1);
				Symbol symbol = null;
				if (!string.IsNullOrEmpty (name)) {
					symbol = symbols.Find (s => s.Name == name);
				}
				string experiment = null;
				int variant = 0;
				if (excelReader.FieldCount > 4) {
					experiment = excelReader.GetString (4);
				}
				if (excelReader.FieldCount > 5) {
					variant = excelReader.GetInt32 (5);
				}
				PaytableLayout.Add (new PaytableEntry () { 
					Type = excelReader.GetString (0), 
					Symbol = symbol, 
					Image = excelReader.GetString (2),
					Text = excelReader.GetString (3),
					Experiment = experiment,
					Variant = variant
				});
			}
		}

		/// <summary>
		/// Each reel uses three columns: weight, lucky weight and symbol name, so reel i reads
		/// columns 3i to 3i+2 (reel 2 uses 6, 7 and 8). Cells with a non-positive weight or an
		/// empty name are skipped, and names not found in Symbols are silently dropped.
		/// </summary>
		void PopulateReelLayout(IExcelDataReader excelReader) {
			layout = new WeightedMachineLayout ();
			for (int i = 0; i < ReelCount; i++) {
				layout.Add (new WeightedReelLayout ());
			}
			excelReader.Read ();
			while (excelReader.Read()) {
				for (int i = 0; i < ReelCount; i++) {
					if (excelReader.GetInt32 (i * 3) > 0 && !string.IsNullOrEmpty(excelReader.GetString(i * 3 + 2))) {
						int weight = excelReader.GetInt32 (i * 3);
						int luckyWeight = excelReader.GetInt32 (i * 3 + 1);
						string symbolName = excelReader.GetString (i * 3 + 2);
						string shiftType = null;
                        int subPiecePosition = 0;
                        int totalPieces = 0;

                        // A name may carry "name:position:total[:shift]", e.g. "Wild:1:3" gives
                        // symbol Wild, piece 1 of 3 and no shift type. A colon with fewer than
                        // three tokens throws.
                        if (symbolName.Contains(":")) {
							string[] tokens = symbolName.Split(':');
							symbolName = tokens[0];
							subPiecePosition = Convert.ToInt32(tokens[1]);
                            totalPieces = Convert.ToInt32(tokens[2]);

                            if (tokens.Length > 3) {
								shiftType = tokens[3];
							}
                        }
						Symbol symbol = symbols.Find (s => s.Name == symbolName);
						if (symbol != null) {
							layout [i].Add (new WeightedSymbol () { Symbol = symbol, BaseWeight = weight, LuckyWeight = luckyWeight, SubPiecePosition = subPiecePosition, TotalPieces = totalPieces, ShiftType = shiftType});
						}
					}
				}
			}
		}

		/// <summary>
		/// Columns 0-7 are required. Column 8 sets a multiplier only when positive, otherwise 1.
		/// Column 9 sets a sync weight only when non-negative, otherwise 0. Column 10 marks a
		/// connected symbol.
		/// </summary>
		void PopulateSymbols(IExcelDataReader excelReader) {
			symbols = new List<Symbol> ();

			excelReader.Read ();
			while (excelReader.Read ()) {
				double multiplier = 1;
				if (excelReader.FieldCount > 8 && excelReader.GetDouble (8) > 0) {
					multiplier = excelReader.GetDouble (8);
				}
				double syncWeight = 0;
				if (excelReader.FieldCount > 9 && excelReader.GetDouble (9) >= 0) {
					syncWeight = excelReader.GetDouble (9);
				}
				bool connectedSymbol = false;
				if (excelReader.FieldCount > 10 && excelReader.GetBoolean (10)) {
					connectedSymbol = true;
				}
				string matchAnimationString = excelReader.GetString (4);
				string matchAnimation = null;
				string matchAnimationType = null;
				// "Pulse:Loop" gives animation Pulse and type Loop; without a colon the whole cell
				// is the animation and the type stays null.
				if (matchAnimationString != null && matchAnimationString.Contains (":")) {
					string[] tokens = matchAnimationString.Split (':');
					matchAnimation = tokens [0];
					matchAnimationType = tokens [1];
				} else {
					matchAnimation = matchAnimationString;
				}

				symbols.Add (new Symbol () { 
						Name = excelReader.GetString (0), 
						Type = excelReader.GetString (1),
						ArtAsset = excelReader.GetString (2),
						MatchSound = excelReader.GetString (3),
						MatchAnimation = matchAnimation,
						MatchAnimationType = matchAnimationType,
						HitSound = excelReader.GetString (5),
						AnticipationSound = excelReader.GetString (6),
						AnticipationAnimation = excelReader.GetString (7),
						Multiplier = multiplier,
						SyncHiddenWeight = syncWeight,
						ConnectedSymbol = connectedSymbol
					});
			}
		}

		/// <summary>
		/// For a row whose first cell is "SymbolBG", appends the following cells until the first
		/// empty cell or the row's end. Repeated rows keep appending, since the list is never
		/// cleared.
		/// </summary>
		public override void CheckForSpecialConfigEntry(IExcelDataReader excelReader) {
			if (excelReader.GetString (0) == "SymbolBG") {
				int idx = 1;
				while (idx < excelReader.FieldCount && !string.IsNullOrEmpty (excelReader.GetString (idx))) {
					symbolBG.Add (excelReader.GetString (idx));
					idx++;
				}
			}
		}
			
		/// <summary>
		/// Requires the "Symbols" sheet to have been loaded, otherwise Symbols is null.
		/// </summary>
		public void ResetSymbolHitCounts() {
			foreach (var symbol in Symbols) {
				symbol.ResetHitCount ();
			}
		}

		/// <summary>
		/// Returns the first WinSound whose range accepts the win for this bet, falling back to the
		/// last entry. An empty list makes the fallback index -1 and throws.
		/// </summary>
		public string GetWinSound (double win, double betAmount) {
			WinSound sound = WinSounds.Find (s => s.WithinRange (win, betAmount));
			if (sound != null)
				return sound.SoundName;
			return WinSounds [WinSounds.Count - 1].SoundName;
		}

		/// <summary>
		/// Exact, case-sensitive match on the balance type read from the configuration.
		/// </summary>
		public bool IsManaged() {
			return BalanceType == "Managed";
		}
	}
}
