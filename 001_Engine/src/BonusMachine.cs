/*
 * Class with only an empty constructor and no state.
 */
namespace Engine
{
    public class BonusMachine
    {
		
	    public BonusMachine()
	    {
		    
	    }
    }
}
