/*
 * Reads a machine manifest workbook into a list of entries, one per machine, each naming its slot,
 * free-spin and bonus config files.
 */
using				Excel;
using				System.IO;
using				Engine;
using				System.Collections.Generic;
using				System.Linq;
using System.Text;

namespace			Engine
{

	// Each row corresponds to a machine.
	public class MachineManifestEntry
	{
		public string	MachineName { get; set; }
		public string	SlotConfig { get; set; }
		public string	FreeSpinConfig { get; set; }
		public string	BonusConfig { get; set; }
	}

	public class MachineManifestConfig : BaseConfig
	{
		public MachineManifestConfig()
		{

		}

		public MachineManifestConfig( Stream fileStream )
		{
			using ( var excelReader = ExcelReaderFactory.CreateBinaryReader( fileStream ) )
			{
				do
				{
					// Only a sheet named Manifest is read. Without one, Manifest stays null, and a
					// later sheet with that name replaces the list built from an earlier one.
					switch ( excelReader.Name )
					{
						case "Manifest":
							PopulateBundles( excelReader );
							break;
					}
				} while ( excelReader.NextResult() );
			}
		}

		public List< MachineManifestEntry >	Manifest { get; set; }
		

		// Populate the list of manifest entries from the Excel sheet
		private void PopulateBundles( Excel.IExcelDataReader excelReader )
		{
			Manifest = new List< MachineManifestEntry >();

			excelReader.Read();		// Skip first line (Column headers)

			while ( excelReader.Read() )
			{
				// Columns are fixed by position: name, slot config, free-spin config, bonus
				// config.
				MachineManifestEntry	entry = new MachineManifestEntry
					{
						MachineName = excelReader.GetString( 0 ),
						SlotConfig = excelReader.GetString( 1 ),
						FreeSpinConfig = excelReader.GetString( 2 ),
						BonusConfig = excelReader.GetString( 3 )
					};
				Manifest.Add( entry );
			}
		}
	}
}
