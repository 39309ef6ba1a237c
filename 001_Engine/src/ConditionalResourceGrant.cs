/*
 * Pairs a source resource with a result resource, plus a Scaling flag; this class only stores the
 * three values and has no logic of its own.
 */
namespace Engine
{
	public class ConditionalResourceGrant
	{
        #region Variables
        private Resource source;
        private Resource result;
        private bool scaling;
        #endregion

		public Resource SourceResource {
			get {
				return source;
			}
			set {
				source = value;
			}
		}

		public Resource ResultResource {
			get {
				return result;
			}
			set {
				result = value;
			}
		}

		public bool Scaling {
			get {
				return scaling;
			}
			set {
				scaling = value;
			}
		}
	}
}
