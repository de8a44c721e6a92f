using UnityEngine;

namespace CALVENEX.Visual {
	/// <summary>
	/// Lays the active elements out in a centred row, spacing apart, for world-space (mesh) buttons.
	/// </summary>
	public class MeshHorizontalLayoutGroup : MonoBehaviour {
		[SerializeField]
		private Transform[] elements;
		[SerializeField]
		private float spacing = 1f;

		public void Refresh() {
			int count = 0;
			for (int i = 0; i < elements.Length; i++) {
				if (elements[i].gameObject.activeSelf)
					count++;
			}
			float x = -(count - 1) * spacing * 0.5f;
			for (int i = 0; i < elements.Length; i++) {
				if (elements[i].gameObject.activeSelf) {
					Vector3 pos = elements[i].localPosition;
					elements[i].localPosition = new Vector3(x, pos.y, pos.z);
					x += spacing;
				}
			}
		}
	}
}
