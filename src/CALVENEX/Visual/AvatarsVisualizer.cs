/*
 * Open asks ClientManager for the avatar links only while none are held; OnAvatars stores the
 * parsed list and draws it. Show reuses pooled icons by index, returning extras and taking new
 * ones as needed. Select sends the chosen link for the profile, and a successful reply refreshes
 * the profile.
 */
using System.Collections.Generic;
using CALVENEX.Achievements;
using CALVENEX.AssetSystem;
using CALVENEX.Networking;
using NLPool;
using UnityEngine;

namespace CALVENEX.Visual {
	/// <summary>
	/// The avatars the server offers, one pooled icon each; Select makes one the profile's avatar.
	/// </summary>
	public class AvatarsVisualizer : MonoBehaviour {
		[SerializeField]
		private int prefabId;
		[SerializeField]
		private Transform itemParent;

		/// <summary>
		/// An empty reply leaves this empty, so each Open asks the server again.
		/// </summary>
		private List<string> links = new List<string>();
		/// <summary>
		/// Icon i shows links[i] while the pool keeps up.
		/// </summary>
		private List<AchievmentItem> spawned = new List<AchievmentItem>();

		private void OnEnable() {
			ClientManager.onAvatars += OnAvatars;
			ClientManager.onSetAvatar += OnSetAvatar;
		}

		private void OnDisable() {
			ClientManager.onAvatars -= OnAvatars;
			ClientManager.onSetAvatar -= OnSetAvatar;
		}

		/// <summary>
		/// Asks for the list the first time; later opens redraw it, picking up sprites loaded since.
		/// </summary>
		public void Open() {
			if (links.Count == 0)
				ClientManager.GetAvatars();
			else
				Show();
		}

		public void Select(int index) {
			if (index >= 0 && index < links.Count) {
				Logger.Log("AvatarsVisualizer: set avatar " + links[index]);
				ClientManager.SetAvatar(CoreManager.profile.id, links[index]);
			}
		}

		private void OnAvatars(string json) {
			List<string> list;
			// If parsing fails, the old list and icons stay.
			if (AziJsonParser.ParseAvatars(json, out list)) {
				links = list;
				Show();
			}
		}

		private void OnSetAvatar(bool success) {
			if (success)
				CoreManager.UpdateProfile();
		}

		private void Show() {
			// Example: 5 icons and 3 links returns the last two.
			while (spawned.Count > links.Count) {
				spawned[spawned.Count - 1].GetComponent<PoolObject>().Return();
				spawned.RemoveAt(spawned.Count - 1);
			}
			for (int i = 0; i < links.Count; i++) {
				if (spawned.Count <= i) {
					PoolObject obj = PoolManager.Get(prefabId);
					// With the pool empty, later links get no icon, but Select still accepts their
					// index.
					if (obj == null)
						return;
					obj.transform.SetParent(itemParent, false);
					obj.transform.localScale = Vector3.one;
					spawned.Add(obj.GetComponent<AchievmentItem>());
				}
				Sprite sprite = AssetManager.GetSpriteLink(links[i]);
				// A sprite that is not loaded yet leaves the icon's previous sprite; a later Open
				// fills it in.
				if (sprite != null)
					spawned[i].sprite = sprite;
			}
		}
	}
}
