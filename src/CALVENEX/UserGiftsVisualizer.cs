/*
 * Mirrors AchievmentsManager.userGifts as pooled rows. The rows are rebuilt when onUserGifts
 * fires, on the first Start, and on Open when the list has grown past the spawned count. Each row
 * hides its sender line for the current profile's own gifts. Closing a row asks AchievmentsManager
 * to remove that gift.
 */
using CALVENEX.Achievements;
using CALVENEX.AssetSystem;
using NLPool;
using System.Collections.Generic;
using UnityEngine;

namespace CALVENEX {
	public class UserGiftsVisualizer : MonoBehaviour {
		[SerializeField]
		private int prefabId;
		[SerializeField]
		private RectTransform itemParent;

		private bool init;
		private List<UserGiftItem> spawned = new List<UserGiftItem>();

		private void OnEnable() {
			AchievmentsManager.onUserGifts += OnGifts;
		}

		private void OnDisable() {
			AchievmentsManager.onUserGifts -= OnGifts;
		}

		private void Start() {
			if (!init)
				OnGifts();
		}

		public void Open() {
			if (AchievmentsManager.userGifts.Count > spawned.Count)
				OnGifts();
		}

		/// <summary>
		/// Gifts with no loaded sprite get no row. SetPlayerId must come after the gift is
		/// assigned, because it reads gift.fromId.
		/// </summary>
		private void OnGifts() {
			init = true;

			if (spawned.Count > 0) {
				for (int i = 0; i < spawned.Count; i++) {
					spawned[i].onPress = null;
					spawned[i].GetComponent<PoolObject>().Return();
				}

				spawned.Clear();
			}

			for (int i = 0; i < AchievmentsManager.userGifts.Count; i++) {
				AssetSprite asprite = AssetManager.GetAssetSpriteLink(AchievmentsManager.userGifts[i].link);
				if (asprite != null && asprite.sprite != null) {
					GameObject item = PoolManager.Get(prefabId).gameObject;
					UserGiftItem gitem = item.GetComponent<UserGiftItem>();

					gitem.transform.SetParent(itemParent, false);
					gitem.transform.localScale = Vector3.one;
					gitem.gift = AchievmentsManager.userGifts[i];
					gitem.onPress = OnPress;
					gitem.SetPlayerId(CoreManager.profile.id);
					spawned.Add(gitem);
				}
			}
		}

		private void OnPress(UserGiftItem item) {
			AchievmentsManager.RemoveGift(item.gift);
		}
	}
}
