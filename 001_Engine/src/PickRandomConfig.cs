/*
 * Loads a pick-random bonus configuration from a binary Excel workbook stream. The "Machine" sheet
 * goes to the inherited PopulateMachineConfig, the "Results" sheet goes to PopulateResults, and
 * any other sheet is skipped. The results feed PickRandomBonusMachine, which draws from them by
 * weight. MinimumPicks and NumberFailPicksEndBonus are plain settable values that the Results
 * sheet never fills. PossibleResults stays null when the workbook has no Results sheet.
 */
using Excel;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Engine
{
    public class PickRandomConfig : BonusBaseConfig
    {
        private List<PickRandomResult> results;
        private int minimumPicks;
        private int numberFailPicksEndBonus;

        public PickRandomConfig(Stream fileStream) : base()
        {
            // Sheets are visited in workbook order. The do/while handles the first sheet before
            // NextResult advances.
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

        public List<PickRandomResult> PossibleResults
        {
            get
            {
                return this.results;
            }
        }

        public int MinimumPicks
        {
            get
            {
                return minimumPicks;
            }
            set
            {
                minimumPicks = value;
            }
        }

        public int NumberFailPicksEndBonus
        {
            get
            {
                return numberFailPicksEndBonus;
            }
            set
            {
                numberFailPicksEndBonus = value;
            }
        }

        /// <summary>
        /// Starts a new list and skips one header row. Each later row is read as the resource name
        /// in column 0, the count in column 1, the ScaleResult flag in column 2 and the draw weight
        /// in column 3. For example, a row of Credits, 20, TRUE, 3 gives a result worth 20 × bet
        /// with weight 3. Rows named EndBonus are the results the machine counts toward ending the
        /// draw.
        /// </summary>
        private void PopulateResults(IExcelDataReader excelReader)
        {
            this.results = new List<PickRandomResult>();
            excelReader.Read();

            while (excelReader.Read())
            {
                this.results.Add(new PickRandomResult()
                {
                    UnscaledWin = new Resource()
                    {
                        Name = excelReader.GetString(0),
                        Count = excelReader.GetDouble(1),
                    },
                    ScaleResult = excelReader.GetBoolean(2),
                    Weight = excelReader.GetFloat(3)
                });
            }
        }
    }
}
