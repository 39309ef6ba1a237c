/*
 * Loads a pyramid progressive bonus configuration from a binary Excel workbook stream. The
 * "Machine" sheet goes to the inherited PopulateMachineConfig, and the "Positions" sheet fills six
 * weighted result lists. Each row of the Positions sheet holds up to one result for each of the
 * six lists, side by side in four-column groups. MinimumPicks and the three bumper values are
 * settable but never read from the Positions sheet. The two Ftue constants are fixed for all
 * instances.
 */
using Excel;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Engine
{
    public class PyramidProgressiveConfig : BonusBaseConfig
    {
        public const int FtueJackpotBumper = 3;
        public const int FtueMinWinMult = 5;

        /// <summary>
        /// Null until a Positions sheet is read. After that it holds exactly six inner lists, one
        /// per column group, and their lengths may differ.
        /// </summary>
        private List<List<PyramidProgressiveResult>> results;
        private int minimumPicks;
        private int miniJackpotBumper;
        private int majorJackpotBumper;
        private int grandJackpotBumper;

        public PyramidProgressiveConfig(Stream fileStream) : base()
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
                        case "Positions":
                            PopulatePositions(excelReader);
                            break;
                    }
                } while (excelReader.NextResult());
            }
        }

        public List<List<PyramidProgressiveResult>> PossibleResults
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
                return this.minimumPicks;
            }
            set
            {
                this.minimumPicks = value;
            }
        }

        public int MiniJackpotBumper
        {
            get
            {
                return this.miniJackpotBumper;
            }
            set
            {
                this.miniJackpotBumper = value;
            }
        }

        public int MajorJackpotBumper
        {
            get
            {
                return this.majorJackpotBumper;
            }
            set
            {
                this.majorJackpotBumper = value;
            }
        }

        public int GrandJackpotBumper
        {
            get
            {
                return this.grandJackpotBumper;
            }
            set
            {
                this.grandJackpotBumper = value;
            }
        }

        /// <summary>
        /// Creates six empty lists first, so every index exists even if a group has no filled rows.
        /// </summary>
        private void PopulatePositions(IExcelDataReader excelReader)
        {
            results = new List<List<PyramidProgressiveResult>>();
            for (int i = 0; i < 6; i++)
            {
                this.results.Add(new List<PyramidProgressiveResult>());
            }

            // The first two rows are skipped, so data starts on the third row of the sheet.
            excelReader.Read();
            excelReader.Read();
            while (excelReader.Read())
            {
                for (int i = 0; i < 6; i++)
                {
                    // Group i spans columns i*4 to i*4+3, read as name, count, ScaleResult flag
                    // and weight. For example, group 2 reads columns 8 to 11 and group 5 reads
                    // columns 20 to 23.
                    int colIdx = i * 4;
                    string name = excelReader.GetString(colIdx);
                    // A null name skips only that group for the row, so groups can end at
                    // different rows and each list keeps only its filled entries.
                    if (name != null)
                    {
                        this.results[i].Add(new PyramidProgressiveResult()
                        {
                            UnscaledWin = new Resource()
                            {
                                Name = name,
                                Count = excelReader.GetDouble(colIdx + 1)
                            },
                            ScaleResult = excelReader.GetBoolean(colIdx + 2),
                            Weight = excelReader.GetFloat(colIdx + 3)
                        });
                    }
                }
            }
        }
    }
}
