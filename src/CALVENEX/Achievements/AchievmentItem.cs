using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Achievements {
	/// <summary>
	/// One achievement icon in the profile's list.
	/// </summary>
	public class AchievmentItem : MonoBehaviour {
		[SerializeField]
		private Image image;

		public Sprite sprite {
			get {
				return image.sprite;
			}
			set {
				image.sprite = value;
			}
		}
	}
}
