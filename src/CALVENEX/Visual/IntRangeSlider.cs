using NLExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual {
	/// <summary>
	/// Picks a whole value in [min, max], e.g. the bet of a new table.
	/// </summary>
	public class IntRangeSlider : MonoBehaviour {
		[SerializeField]
		private Text valueText;
		[SerializeField]
		private long min = 100;
		[SerializeField]
		private long max = 1000000;

		private long _value;

		/// <summary>
		/// Set values are clamped to [min, max].
		/// </summary>
		public long value {
			get {
				return _value;
			}
			set {
				_value = value < min ? min : value > max ? max : value;
				if (valueText != null)
					valueText.text = _value.LongToStr();
			}
		}
	}
}
