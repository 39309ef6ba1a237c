/*
 * Holds what one machine level-up grants: the new level, credits and wheel spins.
 */
using			Engine;
using			Engine.Config;

namespace		Engine
{
	public class MachineLevelUp
	{
		public MachineLevel	Level { get; set; }
		public double		GrantedCredits { get; set; }
		public double		GrantedWheelSpins { get; set; }
	}
}
