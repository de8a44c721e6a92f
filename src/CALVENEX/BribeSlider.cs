using UnityEngine;

namespace CALVENEX {
	/// <summary>
	/// Counts a player's bribes; subclasses light one pip per bribe in Refresh.
	/// </summary>
	public abstract class BribeSlider : MonoBehaviour {
		private int _value;

		public int value {
			get {
				return _value;
			}
			set {
				_value = value < 0 ? 0 : value;
				Refresh();
			}
		}

		protected abstract void Refresh();
	}
}
