using Excel;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Engine
{
	/// <summary>
	/// The machines (bundles) and lobbies read from the Bundles workbook (Bundles.bytes). "Settings" holds
	/// name/value rows (ConfigVersion, LobbyCardsVersion, LobbyType); every other sheet is a table whose first row
	/// names the properties of its rows. "Bundles_1" holds the bundles of variant 1 of the "Bundles" experiment.
	/// </summary>
	public class BundleConfig : BaseConfig
	{
		public static Platform CurrentPlatform { get; set; }

		public BundleConfig()
		{
			BundleVariants = new List<List<BundleDescription>>();
			LobbyConfigs = new List<LobbyConfig>();
			LobbyLayouts = new List<LobbyLayoutConfig>();
			LobbyCarouselItems = new List<LobbyCarouselItem>();
			LobbyCardColors = new List<LobbyCardColor>();
			HighRollerConfigs = new List<HighRollerConfig>();
			Gifts = new List<Resource>();
		}

		public BundleConfig(Stream fileStream) : this()
		{
			using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
			{
				do
				{
					string sheet = excelReader.Name;
					switch (sheet)
					{
					case "Settings":
						PopulateMachineConfig(excelReader);
						break;
					case "Lobbies":
						LobbyConfigs = GameConfig.ReadTable<LobbyConfig>(excelReader);
						break;
					case "LobbyLayouts":
						LobbyLayouts = GameConfig.ReadTable<LobbyLayoutConfig>(excelReader);
						break;
					case "Carousel":
						LobbyCarouselItems = GameConfig.ReadTable<LobbyCarouselItem>(excelReader);
						break;
					case "CardColors":
						LobbyCardColors = GameConfig.ReadTable<LobbyCardColor>(excelReader);
						break;
					case "HighRollers":
						HighRollerConfigs = GameConfig.ReadTable<HighRollerConfig>(excelReader);
						break;
					case "Gifts":
						Gifts = GameConfig.ReadTable<Resource>(excelReader);
						break;
					default:
						int variant = 0;
						if (sheet == "Bundles" || (sheet.StartsWith("Bundles_") && int.TryParse(sheet.Substring(8), out variant)))
						{
							while (BundleVariants.Count <= variant)
								BundleVariants.Add(null);
							BundleVariants[variant] = GameConfig.ReadTable<BundleDescription>(excelReader);
						}
						break;
					}
				} while (excelReader.NextResult());
			}
		}

		public int ConfigVersion { get; set; }
		public int LobbyCardsVersion { get; set; }
		public string LobbyType { get; set; }

		public List<List<BundleDescription>> BundleVariants { get; set; }
		public List<LobbyConfig> LobbyConfigs { get; set; }
		public List<LobbyLayoutConfig> LobbyLayouts { get; set; }
		public List<LobbyCarouselItem> LobbyCarouselItems { get; set; }
		public List<LobbyCardColor> LobbyCardColors { get; set; }
		public List<HighRollerConfig> HighRollerConfigs { get; set; }
		public List<Resource> Gifts { get; set; }

		public List<BundleDescription> Bundles
		{
			get { return GetBundles(0); }
		}

		/// <summary>The bundles of a variant of the "Bundles" experiment; the default ones where it has none.</summary>
		public List<BundleDescription> GetBundles(int variant)
		{
			if (variant > 0 && variant < BundleVariants.Count && BundleVariants[variant] != null)
				return BundleVariants[variant];
			return BundleVariants.Count > 0 && BundleVariants[0] != null ? BundleVariants[0] : new List<BundleDescription>();
		}

		public BundleDescription GetBundle(string name, int variant)
		{
			return GetBundles(variant).FirstOrDefault(b => b.Name == name);
		}

		public LobbyConfig GetLobbyConfig(int index)
		{
			return LobbyConfigs.FirstOrDefault(l => l.Index == index);
		}

		/// <summary>A copy of the named gift, so that granting it leaves the config as it is; no credits where it is missing.</summary>
		public Resource GetGift(string name)
		{
			Resource gift = Gifts.FirstOrDefault(g => g.Name == name);
			return new Resource { Name = name, Count = gift != null ? gift.Count : 0 };
		}

		public bool IsFullLobby()
		{
			return LobbyType == "Full";
		}

		public bool IsOrthoLobby()
		{
			return LobbyType == "Ortho";
		}

		/// <summary>The ConfigVersion that the workbook's "Settings" sheet carries, without loading the rest.</summary>
		public static int FindVersionNumber(Stream fileStream)
		{
			return GameConfig.FindVersionNumber(fileStream, "Settings");
		}
	}
}
