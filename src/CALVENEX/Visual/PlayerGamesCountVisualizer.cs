using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual {
	/// <summary>
	/// Shows a player's won and played games as "won / played".
	/// </summary>
	public class PlayerGamesCountVisualizer : MonoBehaviour {
		[SerializeField]
		private Text text;

		public void SetValues(long games, long wins) {
			text.text = wins + " / " + games;
		}
	}
}
