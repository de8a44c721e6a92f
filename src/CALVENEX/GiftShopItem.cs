/*
 * Shows one gift for sale. Assigning gift loads its sprite and fills the price and time labels,
 * then calls RefreshPrice. RefreshPrice enables the button only while the profile holds enough
 * chips and aziks. Press passes this item to whatever handler was stored in onPress.
 */
using NLExtensions;
using NLPool;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX {
	public class GiftShopItem : MonoBehaviour {
		[SerializeField]
		private Image image;
		[SerializeField]
		private Text priceText;
		[SerializeField]
		private Text priceAziksText;
		[SerializeField]
		private Text timeText;
		[SerializeField]
		private Button button;

		private Gift _gift;

		public Gift gift {
			set {
				_gift = value;
				Refresh();
			}
			get {
				return _gift;
			}
		}

		public Action<GiftShopItem> onPress;

		private void Refresh() {
			Sprite s = AssetSystem.AssetManager.GetSpriteLink(gift.link);
			if (s != null)
				image.sprite = s;

			priceText.text = gift.price > 0L ? gift.price.LongToStrFormat(false) : string.Empty;
			priceAziksText.text = gift.priceAziks > 0 ? gift.priceAziks.IntToStrFormat(false) + " A" : string.Empty;
			timeText.text = gift.time > 0 ? gift.time.HoursToTime() : string.Empty;

			RefreshPrice();
		}

		/// <summary>
		/// count multiplies both required balances and adds a suffix to the labels. For example,
		/// price 500 with count 3 shows the formatted price plus " x3" and needs 1500 chips. A zero
		/// price leaves its label blank and needs nothing.
		/// </summary>
		public void RefreshPrice(int count = 1) {
			string countSuffix = count > 1 ? " x" + count.ToString() : string.Empty;
			priceText.text = gift.price > 0L ? gift.price.LongToStrFormat(false) + countSuffix : string.Empty;
			priceAziksText.text = gift.priceAziks > 0 ? gift.priceAziks.IntToStrFormat(false) + countSuffix + " A" : string.Empty;

			bool notEnoughChips = CoreManager.profile.chips < (gift.price * count);
			bool notEnoughAziks = CoreManager.profile.aziks < (gift.priceAziks * count);
			button.interactable = !(notEnoughChips || notEnoughAziks);
		}

		public void Press() {
			if (onPress != null)
				onPress(this);
		}
	}
}
