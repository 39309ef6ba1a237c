/*
 * Loads a find-the-pair bonus configuration from a binary Excel workbook by walking every sheet.
 * The Machine sheet goes to the inherited machine setup, and the Results sheet is parsed into the
 * weighted result list that the bonus machine draws from.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using Excel;

namespace Engine
{
	public class FindPairConfig : BonusBaseConfig
	{
		List<FindPairResult> results;
		int minimumPicks;

		public FindPairConfig(Stream fileStream)
		{
			using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
			{
				do
				{
					switch (excelReader.Name)
					{
						case "Machine":
							PopulateMachineConfig(excelReader);
							break;

						case "Results":
							PopulateResults(excelReader);
							break;
					}

				} while (excelReader.NextResult());
			}
		}

		public List<FindPairResult> PossibleResults
		{
			get { return results; }
		}

		public int MinimumPicks
		{
			get { return minimumPicks; }
			set { minimumPicks = value; }
		}

		private void PopulateResults(IExcelDataReader excelReader)
		{
			results = new List<FindPairResult>();
			// Skips the header row.
			excelReader.Read();
			while (excelReader.Read())
			{
				// Rows whose weight is zero or negative are left out; the columns are name, count,
				// graphic and weight.
				if (excelReader.GetFloat(3) > 0)
				{
					results.Add(
						new FindPairResult()
						{
							UnscaledWin = new Resource { Name = excelReader.GetString(0), Count = excelReader.GetDouble(1) },
							Graphic = excelReader.GetString(2),
							Weight = excelReader.GetFloat(3)
						});
				}
			}
		}
	}

	public class FindPairResult
	{
		public Resource UnscaledWin;
		public string Graphic;
		public float Weight;
	}
}
