/*
 * Shows one gift the user owns. Assigning gift sets its sprite, its time, and a localized
 * from-line with the sender's name passed through CropString(12). SetPlayerId hides that line when
 * the gift came from the given id. Close passes this item to onPress.
 */
using NLExtensions;
using NLPool;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX {
	public class UserGiftItem : MonoBehaviour {
		[SerializeField]
		private Image image;
		[SerializeField]
		private Text timeText;
		[SerializeField]
		private Text fromText;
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

		public Action<UserGiftItem> onPress;

		public void SwitchButton(bool enable) {
			button.gameObject.SetActive(enable);
		}

		public void SetPlayerId(int id) {
			fromText.gameObject.SetActive(!(gift.fromId == id));
		}

		private void Refresh() {
			Sprite s = AssetSystem.AssetManager.GetSpriteLink(gift.link);
			if (s != null)
				image.sprite = s;

			timeText.text = gift.time > 0 ? gift.time.HoursToTime() : string.Empty;
			fromText.text = SimpleLocalizator.LanguageManager.GetString(182) + " " + gift.fromName.CropString(12);
		}

		public void Close() {
			if (onPress != null)
				onPress(this);
		}
	}
}
