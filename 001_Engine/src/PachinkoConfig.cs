/*
 * Loads a Pachinko bonus configuration from a binary Excel workbook stream. The constructor walks
 * every sheet. The "Machine" sheet goes to the inherited PopulateMachineConfig, the "Buckets"
 * sheet fills the bucket list, and sheets with any other name are skipped. Buckets stays null if
 * the workbook has no Buckets sheet. PachinkoBonusMachine later finds buckets in this list by
 * name, so names must be unique to be found reliably, since Find returns the first match.
 */
using Excel;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Engine
{
    public class PachinkoConfig : BonusBaseConfig
    {
        private List<PachinkoBucket> buckets;
        private int ballCount;

        public PachinkoConfig(Stream fileStream) : base()
        {
            // CreateBinaryReader reads the binary .xls workbook format, and the using block
            // disposes the reader once all sheets are read.
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                // A do/while is needed because the reader starts on the first sheet, so that sheet
                // must be handled before NextResult moves on.
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(excelReader);
                            break;
                        case "Buckets":
                            PopulateBuckets(excelReader);
                            break;
                    }
                } while (excelReader.NextResult());
            }
        }

        public List<PachinkoBucket> Buckets
        {
            get
            {
                return this.buckets;
            }
        }

        public int BallCount
        {
            get
            {
                return this.ballCount;
            }
            set
            {
                this.ballCount = value;
            }
        }

        /// <summary>
        /// Starts a new list on each call, so a second Buckets sheet would replace the first. The
        /// first Read skips a header row. Each later row gives the bucket name in column 0, the
        /// resource name in column 1 and the unscaled count in column 2. For example, a row of
        /// BigWin, Credits, 50 becomes a bucket that pays 50 × bet × multiplier when landed in.
        /// </summary>
        private void PopulateBuckets(IExcelDataReader excelReader)
        {
            this.buckets = new List<PachinkoBucket>();
            excelReader.Read();

            while (excelReader.Read())
            {
                this.buckets.Add(new PachinkoBucket()
                {
                    BucketName = excelReader.GetString(0),
                    UnscaledWin = new Resource()
                    {
                        Name = excelReader.GetString(1),
                        Count = excelReader.GetDouble(2)
                    }
                });
            }
        }
    }
}
