using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual {
	/// <summary>
	/// Loading progress as a stack of chips that grows with progress, plus a percent label.
	/// </summary>
	public class ChipsLoadBar : MonoBehaviour {
		[SerializeField]
		private GameObject[] chips;
		[SerializeField]
		private Text percentText;

		private float _progress;

		/// <summary>
		/// 0..1; chip i shows once progress passes i / chips.Length.
		/// </summary>
		public float progress {
			get {
				return _progress;
			}
			set {
				_progress = Mathf.Clamp01(value);
				for (int i = 0; i < chips.Length; i++)
					chips[i].SetActive(i < _progress * chips.Length);
				if (percentText != null)
					percentText.text = (int)(_progress * 100f) + "%";
			}
		}
	}
}
