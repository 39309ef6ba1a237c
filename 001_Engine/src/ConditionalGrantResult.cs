/*
 * Holds a Winning result together with a string naming its grant source.
 */
namespace Engine
{
	public class ConditionalGrantResult : Winning
	{
        #region Variables
		private string grantSource;
        #endregion

		public string GrantSource {
			get {
				return grantSource;
			}
			set {
				grantSource = value;
			}
		}
	}
}
