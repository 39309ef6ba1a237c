/*
 * Loads a weighted table of offer ranges from a binary Excel workbook and draws bonus offers from
 * it. DealNoDealConfig reads the Results sheet into DealNoDealResult rows. DealNoDealBonusMachine
 * picks one row by weight, takes a uniform value inside that row's range, scales it by the bet and
 * floors it. MinOffer and MaxOffer report the lowest and highest possible bounds across all rows.
 * Each machine has its own Random, seeded from one shared static generator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Excel;

namespace Engine
{
    public class DealNoDealBonusMachine : BonusMachine
    {
        /// <summary>
        /// A shared seed source gives machines created in quick succession different sequences,
        /// which time-seeded Random instances might not have.
        /// </summary>
        static Random RandSeed = new Random();

        Random Rand;
        DealNoDealConfig config;

        public DealNoDealBonusMachine(DealNoDealConfig pickConfig)
        {
            config = pickConfig;
            Rand = new Random(RandSeed.Next());
        }

        public DealNoDealConfig Config { get { return config; } }

        /// <summary>
        /// For the Boss's logic wheel purposes
        /// </summary>
        /// <param name="betAmount"></param>
        /// <returns></returns>
        public double MinOffer(double betAmount)
        {
            // Starts at Double.MaxValue so that the first row always lowers it.
            double minimum = Double.MaxValue;
            foreach(DealNoDealResult result in config.PossibleResults)
            {
                if(result.RangeMin < minimum)
                   minimum = result.RangeMin;
            }

            return minimum * betAmount;
        }

        /// <summary>
        /// For the Boss's logic wheel purposes
        /// </summary>
        /// <param name="betAmount"></param>
        /// <returns></returns>
        public double MaxOffer(double betAmount)
        {
            // Starts at 0.0, so with no rows, or with only non-positive maxima, the result is
            // zero.
            double maximum = 0.0;
            foreach(DealNoDealResult result in config.PossibleResults)
            {
                if(result.RangeMax > maximum)
                   maximum = result.RangeMax;
            }

            return maximum * betAmount;
        }

        public double GetNextOffer(double betAmount)
        {
            // copy posibilites
            List<DealNoDealResult> posibilites = new List<DealNoDealResult>();
            foreach(DealNoDealResult r in config.PossibleResults)
            {
                posibilites.Add(r);
            }
            
            // weighted rand
            float total = 0.0f;
            foreach(DealNoDealResult r in posibilites)
            {
                total += r.Weight;
            }

            // Example: weights 1 and 3 give a total of 4. A draw of 2.5 is not below 1, so it
            // drops to 1.5, which is below 3, and row 1 is chosen.
            float randNumber = (float)Rand.NextDouble() * total;
            // Stays at row 0 if no row matches before the loop ends.
            int selection = 0;
            for(int i=0; i<posibilites.Count; i++)
            {
                if(randNumber < posibilites[i].Weight)
                {
                    selection = i;
                    break;
                }

                randNumber -= posibilites[i].Weight;
            }

            DealNoDealResult result = posibilites[selection];

            // Uniform value in [RangeMin, RangeMax). Example: the range 2 to 5 with a draw of 0.5
            // gives 3.5, and a bet of 100 then floors to 350.
            double val = (result.RangeMax - result.RangeMin) * Rand.NextDouble() + result.RangeMin;

            val = Math.Floor(val * betAmount);

            return val;
        }
    }

    public class DealNoDealConfig : BonusBaseConfig
    {
        private List<DealNoDealResult> results;
        private int numPicks;

        public DealNoDealConfig(Stream fileStream)
        {
            // Walks every sheet in the workbook, handling only the sheets named Machine and
            // Results and skipping any others.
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
                }
                while (excelReader.NextResult());
            }
        }

        public List<DealNoDealResult> PossibleResults
        {
            get { return this.results; }
        }

        public int NumPicks { get { return this.numPicks; } set { numPicks = value; } }

        private void PopulateResults(IExcelDataReader excelReader)
        {
            // If the workbook has no Results sheet, results stays null and PossibleResults returns
            // null.
            results = new List<DealNoDealResult>();
            // Skips the header row before the data rows are read.
            excelReader.Read();
            while (excelReader.Read())
            {
                // Rows with zero or negative weight are dropped, so they can never be drawn and
                // add nothing to the weight total.
                if (excelReader.GetFloat(2) > 0.0f)
                {
                    results.Add(new DealNoDealResult()
                    {
                        RangeMin = excelReader.GetDouble(0),
                        RangeMax = excelReader.GetDouble(1),
                        Weight = excelReader.GetFloat(2)
                    });
                }
            }
        }
    }

    public class DealNoDealResult
    {
        public double RangeMin;
        public double RangeMax;
        public float Weight;
    }
}
