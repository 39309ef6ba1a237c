/*
 * A scatter win tied to one Point2 position, with a DoubleExpAdded flag that starts false.
 */
namespace Engine
{
	public class WinningIndependantScatter : Winning
	{
		private Point2 _position;
		private bool _doubleExpAdded = false;

		public Point2 Pos {
			get {
				return this._position;
			}
			set {
				this._position = value;
			}
		}

		public bool DoubleExpAdded {
			get {
				return this._doubleExpAdded;
			}
			set {
				_doubleExpAdded = value;
			}
		}
	}
}
