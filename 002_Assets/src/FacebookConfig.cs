/// <summary>
/// FacebookConfig
/// </summary>
public class FacebookConfig
{
	public FacebookConfig()
    {
	}
	
	/// <summary>
	/// The amount of credits granted on signup
	/// </summary>
	public double CreditGrantOnSignup {
		get;
		set;
	}
}
