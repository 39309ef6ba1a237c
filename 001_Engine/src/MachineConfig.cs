/*
 * Loads a bonus-game configuration from an Excel workbook. PeekType finds the workbook's machine
 * type, and LoadBonusConfigBasedOnName uses that type to pick which MachineConfig subclass parses
 * the file. The workbook is copied to a temp file, read once to peek the type, then reopened for
 * the chosen subclass.
 */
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

		/// <summary>
		/// Scans every sheet row by row and returns the second cell of the first row whose first
		/// cell is MachineType; returns null if no sheet has one.
		/// </summary>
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

		private static Stream OpenTempForConfig( string tempFilePath )
		{
			// DeleteOnClose removes the temp copy once the stream handed to the config is closed,
			// so the loader does not delete it itself on success.
			return new FileStream( tempFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose );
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
					config = new PickRandomConfig( OpenTempForConfig( tempFilePath ) );
				}
				else if ( machineType == "DealNoDeal" )
				{
					config = new DealNoDealConfig( OpenTempForConfig( tempFilePath ) );
				}
				else if ( machineType == "FindPair" )
				{
					config = new FindPairConfig( OpenTempForConfig( tempFilePath ) );
				}
				else if ( machineType == "HiLo" )
				{
					config = new HiLoConfig( OpenTempForConfig( tempFilePath ) );
				}
				else if ( machineType == "Wheel" )
				{
					config = new WheelConfig( OpenTempForConfig( tempFilePath ) );
				}
				else if ( machineType == "Pachinko" )
				{
					config = new PachinkoConfig( OpenTempForConfig( tempFilePath ) );
				}
				else if ( machineType == "Pyramid" )
				{
					config = new PyramidProgressiveConfig( OpenTempForConfig( tempFilePath ) );
				}

				// Only an unrecognised type reaches here with the copy still on disk, so it is
				// removed before the exception below.
				if ( config == null ) {
					File.Delete( tempFilePath );
				}
				
			}

			// A null or empty path also ends here and throws.
			if ( config == null ) {
				throw new Exception( "Invalid Bonus Type (Valid MachineType not found in config)" );
			}


			return config;
		}
	}
}
