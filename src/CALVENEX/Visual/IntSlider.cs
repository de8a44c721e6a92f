using NLExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual {
	/// <summary>
	/// The bet slider at the table: whole steps of step from min up to min + step * maxRatio.
	/// </summary>
	public class IntSlider : MonoBehaviour {
		[SerializeField]
		private Text valueText;
		[SerializeField]
		private CanvasGroup group;

		private long _min;
		private long _step = 1;
		private long _maxRatio = 1;
		private long _value;

		public long min {
			get {
				return _min;
			}
			set {
				_min = value;
				intValue = _value;
			}
		}

		public long step {
			get {
				return _step;
			}
			set {
				_step = value > 0 ? value : 1;
				intValue = _value;
			}
		}

		public long maxRatio {
			get {
				return _maxRatio;
			}
			set {
				_maxRatio = value > 0 ? value : 1;
				intValue = _value;
			}
		}

		public long max {
			get {
				return min + step * maxRatio;
			}
		}

		/// <summary>
		/// Set values are clamped to [min, max] and rounded down to a whole step above min.
		/// </summary>
		public long intValue {
			get {
				return _value;
			}
			set {
				long v = value < min ? min : value > max ? max : value;
				_value = min + (v - min) / step * step;
				if (valueText != null)
					valueText.text = _value.LongToStr();
			}
		}

		public void Switch(bool on) {
			if (group != null)
				group.Switch(on);
		}
	}
}
