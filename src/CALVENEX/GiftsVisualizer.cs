/*
 * Keeps pooled shop items in step with AchievmentsManager.gifts. The list is rebuilt when the
 * gifts event fires, on the first Start, and on Open when there are more gifts than items. A
 * profile change rechecks whether each item is affordable. Pressing an item asks
 * AchievmentsManager to buy its gift.
 */
using CALVENEX.Achievements;
using CALVENEX.AssetSystem;
using NLPool;
using System.Collections.Generic;
using UnityEngine;

namespace CALVENEX {
	public class GiftsVisualizer : MonoBehaviour {
		[SerializeField]
		private int prefabId;
		[SerializeField]
		private RectTransform itemParent;

		private bool init;
		private List<GiftShopItem> spawned = new List<GiftShopItem>();

		private void OnEnable() {
			AchievmentsManager.onGifts += OnGifts;
			CoreManager.onProfileChanged += OnProfileRefresh;
		}

		private void OnDisable() {
			AchievmentsManager.onGifts -= OnGifts;
			CoreManager.onProfileChanged -= OnProfileRefresh;
		}

		private void Start() {
			if (!init)
				OnGifts();
		}

		public void Open() {
			// Gifts with no loaded sprite get no item, so while any sprite is missing this count
			// check stays true and every Open rebuilds the list.
			if (AchievmentsManager.gifts.Count > spawned.Count)
				OnGifts();
		}

		private void OnProfileRefresh() {
			for (int i = 0; i < spawned.Count; i++)
				spawned[i].RefreshPrice();
		}

		/// <summary>
		/// Each item's callback is cleared before it returns to the pool, so a reused instance
		/// cannot call back here. The list is then rebuilt from scratch, one item per gift with a
		/// loaded sprite.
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

			for (int i = 0; i < AchievmentsManager.gifts.Count; i++) {
				AssetSprite asprite = AssetManager.GetAssetSpriteLink(AchievmentsManager.gifts[i].link);
				if (asprite != null && asprite.sprite != null) {
					GameObject item = PoolManager.Get(prefabId).gameObject;
					GiftShopItem gitem = item.GetComponent<GiftShopItem>();

					gitem.transform.SetParent(itemParent, false);
					gitem.transform.localScale = Vector3.one;
					gitem.gift = AchievmentsManager.gifts[i];
					gitem.onPress = OnPress;
					spawned.Add(gitem);
				}
			}
		}

		private void OnPress(GiftShopItem item) {
			AchievmentsManager.BuyGift(item.gift);
		}
	}
}
