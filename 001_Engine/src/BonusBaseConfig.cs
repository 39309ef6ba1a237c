/*
 * Extends MachineConfig with a bonus name and an ante-resource flag, both settable properties.
 */
namespace Engine
{
    public class BonusBaseConfig : MachineConfig
    {
		private string name;
		private bool useAnteResource;
		
        public BonusBaseConfig() {
	    }
	    
		public string Name
		{
			get => name;
			set => name = value;
		}
		
		public bool UseAnteResource
		{
			get => useAnteResource;
			set => useAnteResource = value;
		}
    }
}
