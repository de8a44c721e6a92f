using System;
using NLExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual {
	/// <summary>
	/// The exchange window: the aziks to change and the chips they buy at rate chips per azik.
	/// Exchange hands the amount to onExchange (UIManager sends it to the server).
	/// </summary>
	public class ExchangeVisualizer : MonoBehaviour {
		[SerializeField]
		private Text aziksText;
		[SerializeField]
		private Text chipsText;
		[SerializeField]
		private long rate = 1000;

		private long _aziks = 1;

		public Action onExchange;

		/// <summary>
		/// At least one, at most what the profile holds (when it holds any).
		/// </summary>
		public long aziks {
			get {
				return _aziks;
			}
			set {
				_aziks = Math.Max(1L, Math.Min(value, CoreManager.profile.aziks));
				aziksText.text = _aziks.ToString();
				chipsText.text = (_aziks * rate).LongToStr();
			}
		}

		public void Exchange() {
			if (onExchange != null)
				onExchange();
		}
	}
}
