using				Excel;
using				System.IO;
using				Engine;
using				System;
using System.Text;

namespace			Engine
{
	public class MachineConfig : BaseConfig
	{
		public MachineConfig()
		{
			
		}

		public static string PeekType( Stream fileStream )
		{
			using ( var excelReader = ExcelReaderFactory.CreateBinaryReader( fileStream ) )
			{
				do
				{
					while ( excelReader.Read() )
					{
						string strRecord = excelReader.GetString(0);
						if (strRecord == "MachineType") {
							string strWorksheet = excelReader.GetString( 1 );
							return strWorksheet;
						}
					}
				} while ( excelReader.NextResult() );
				
				return null;
			}
		}

		public static MachineConfig LoadBonusConfigBasedOnName( string path )
		{
			MachineConfig config = null;

			if ( !String.IsNullOrEmpty( path ) ) {
				// Copy the file into a temp file because file resource locks after file
				// is read once. If you then read the stream multiple times it returns empty
				// which is not what is expected.
				string tempFilePath = System.IO.Path.GetTempFileName();
				File.Copy( path, tempFilePath, true ); 
				
				string machineType = null;
				using ( Stream tmpStream = File.Open( tempFilePath, FileMode.Open, FileAccess.Read ) ) {
					machineType = PeekType( tmpStream );
				}

				if ( machineType == "PickRandom" )
				{
					config = new PickRandomConfig( File.Open( tempFilePath, FileMode.Open, FileAccess.Read ) );
				}
				else if ( machineType == "DealNoDeal" )
				{
					config = new DealNoDealConfig( File.Open( tempFilePath, FileMode.Open, FileAccess.Read ) );
				}
				else if ( machineType == "FindPair" )
				{
					config = new FindPairConfig( File.Open( tempFilePath, FileMode.Open, FileAccess.Read ) );
				}
				else if ( machineType == "HiLo" )
				{
					config = new HiLoConfig( File.Open( tempFilePath, FileMode.Open, FileAccess.Read ) );
				}
				else if ( machineType == "Wheel" )
				{
					config = new WheelConfig( File.Open( tempFilePath, FileMode.Open, FileAccess.Read ) );
				}
				else if ( machineType == "Pachinko" )
				{
					config = new PachinkoConfig( File.Open( tempFilePath, FileMode.Open, FileAccess.Read ) );
				}
				else if ( machineType == "Pyramid" )
				{
					config = new PyramidProgressiveConfig( File.Open( tempFilePath, FileMode.Open, FileAccess.Read ) );
				}
				
			}

			if ( config == null ) {
				throw new Exception( "Invalid Bonus Type (Valid MachineType not found in config)" );
			}


			return config;
		}
	}
}
