/*
 * Buff that records the name of the resource it targets.
 */
namespace Engine
{
	public class ResourceInflowBuff : Buff
	{
        private string targetResource;

		public ResourceInflowBuff() : base ()
		{

		}

		public string TargetResource
        {
            get { return targetResource; }
            set { targetResource = value; }
        }
	}
}
