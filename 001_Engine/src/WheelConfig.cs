/*
 * Loads wheel bonus settings from a binary Excel workbook and defines the small types the wheel
 * game works with. The constructor hands the Machine, Steps and Positions sheets to their populate
 * methods, and the step and position lists stay null unless their sheets are present.
 * WheelBonusMachine draws a step count from PossibleSteps, moves across Positions within SpinMax,
 * and records progress in WheelGamePosition and WheelResult.
 */
using System.Collections.Generic;
using System.Data;

using Engine;

using Excel;
using System.IO;

namespace Engine
{
    public class WheelConfig : BonusBaseConfig
    {
        private List<WheelSteps> possibleSteps;

        public List<WheelSteps> PossibleSteps
        {
            get { return possibleSteps; }
        }

        private List<WheelPosition> positions;

        public List<WheelPosition> Positions
        {
            get { return positions; }
        }

        private int _spinMax;

        public int SpinMax
        {
            get { return _spinMax; }
            set { _spinMax = value; }
        }

        public WheelConfig(Stream fileStream)
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Machine":
                            this.PopulateMachineConfig(excelReader);
                            break;
                        case "Steps":
                            this.PopulateSteps(excelReader);
                            break;
                        case "Positions":
                            this.PopulatePositions(excelReader);
                            break;
                    }
                } while (excelReader.NextResult());
            }
        }

        /// <summary>
        /// Skips the header, then reads column 0 as a step count and column 1 as its weight; rows
        /// with a weight of 0 or less are dropped, so they can never be drawn.
        /// </summary>
        private void PopulateSteps(IExcelDataReader excelReader)
        {
            this.possibleSteps = new List<WheelSteps>();
            excelReader.Read();
            while (excelReader.Read())
            {
                if (excelReader.GetFloat(1) > 0)
                {
                    this.possibleSteps.Add(new WheelSteps
                    {
                        Steps = excelReader.GetInt32(0),
                        Weight = excelReader.GetFloat(1)
                    });
                }
            }
        }

        /// <summary>
        /// Rows whose reward is 0 or less are dropped, so those wheel numbers have no entry and the
        /// wheel search passes over them. The count that remains is also the wheel size that search
        /// uses.
        /// </summary>
        private void PopulatePositions(IExcelDataReader excelReader)
        {
            this.positions = new List<WheelPosition>();
            excelReader.Read();
            while (excelReader.Read())
            {
                if (excelReader.GetDouble(1) > 0)
                {
                    this.positions.Add(new WheelPosition
                    {
                        Position = excelReader.GetInt32(0),
                        Reward = excelReader.GetDouble(1)
                    });
                }
            }
        }
    }

    /// <summary>
    /// One wheel slot: its number and the reward that landing on it pays.
    /// </summary>
    public class WheelPosition
    {
        public int Position;
        public double Reward;
    }

    /// <summary>
    /// One possible length of play and its relative weight in the draw.
    /// </summary>
    public class WheelSteps
    {
        public int Steps;
        public float Weight;
    }

    /// <summary>
    /// Used to play with the wheel
    /// </summary>
    public class WheelGamePosition
    {
        private WheelPosition _position;

        public WheelPosition Position
        {
            get { return _position; }
            set { _position = value; }
        }
        /// <summary>
        /// True until a move lands here; Standard moves need it to be true and Death moves need it
        /// to be false.
        /// </summary>
        private bool _active;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// The distance moved from the previous landing, set when this position is chosen.
        /// </summary>
        private int _steps;

        public int Steps
        {
            get { return _steps; }
            set { _steps = value; }
        }
    }

    /// <summary>
    /// One move of a play as returned in the results queue: the steps moved and the amount won,
    /// which is 0 for an early death or the final move.
    /// </summary>
    public class WheelResult {
        private int _steps;

        public int Steps
        {
            get { return _steps; }
            set { _steps = value; }
        }

        private double _winning;

        public double Winning
        {
            get { return _winning; }
            set { _winning = value; }
        }
    }
    
}

namespace Engine.Config
{
	public enum WheelRewardType
	{
		BonusGame,
		SmallCredit,
		MediumCredit,
		LargeCredit,
		MassiveCredit,
		PlayerXP,
		PlayerXP2,
		FreeSpin
	}

	public enum WheelFTUEType {
		Wheel,
		BonusGame
	}
}
