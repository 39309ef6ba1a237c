/*
 * Builds the high-low bonus configuration from a binary Excel workbook, visiting each sheet in
 * turn. A sheet named Machine goes to PopulateMachineConfig, a sheet named Results fills
 * PossibleResults, and any other sheet is skipped. Without a Results sheet, PossibleResults stays
 * null.
 */
using System.Collections.Generic;
using System.IO;
using Excel;

namespace Engine
{
    public class HiLoConfig : BonusBaseConfig
    {
        private List<HiLoResult> results;

        public HiLoConfig(Stream fileStream)
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {

                do
                {
                    string sheetName = excelReader.Name;
                    switch (sheetName)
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

        public List<HiLoResult> PossibleResults
        {
            get
            {
                return results;
            }
        }

        /// <summary>
        /// The first row is read and discarded as a header. Each later row gives Step from column
        /// 0, Reward from column 1 and Weight from column 2. Every row with a negative Reward is
        /// dropped, not only the first, while a Reward of 0 is kept.
        /// </summary>
        private void PopulateResults(IExcelDataReader excelReader)
        {
            results = new List<HiLoResult>();

            // Read header row firstly
            excelReader.Read();

            while (excelReader.Read())
            {
                //skip the first Payout stating the pay for 0 match which is always -1
                if (excelReader.GetDouble(1) >= 0)
                {
                    results.Add(new HiLoResult
                    {
                        Step = excelReader.GetInt32(0),
                        Reward = excelReader.GetDouble(1),
                        Weight = excelReader.GetFloat(2),
                    });
                }
            }
        }
    }

    public class HiLoResult
    {
        public int Step;
        public double Reward;
        public float Weight;

        public HiLoResult()
        {
        }
    }
}
