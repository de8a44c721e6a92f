using System;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual {
	/// <summary>
	/// Suit choice for creating or filtering tables, one toggle per suit.
	/// </summary>
	public class CardSelectionWidget : MonoBehaviour {
		public Action onSelectionChanged;

		[Serializable]
		public struct SuitToggle {
			public CardSuitSelection suit;
			public Toggle toggle;

			public SuitToggle(CardSuitSelection suit) {
				this.suit = suit;
				this.toggle = null;
			}
		}

		[SerializeField]
		private SuitToggle[] toggles = new SuitToggle[] {
			new SuitToggle(CardSuitSelection.hearts),
			new SuitToggle(CardSuitSelection.diamonds),
			new SuitToggle(CardSuitSelection.clubs),
			new SuitToggle(CardSuitSelection.spades)
		};

		/// <summary>
		/// The suit of the first toggle that is on, in array order; all when none is on.
		/// </summary>
		public CardSuitSelection value {
			get {
				for (int i = 0; i < toggles.Length; i++) {
					if (toggles[i].toggle != null && toggles[i].toggle.isOn)
						return toggles[i].suit;
				}
				return CardSuitSelection.all;
			}
		}

		/// <summary>
		/// The table's suit code (1 hearts, 2 diamonds, 3 clubs, 4 spades, as Table reads it);
		/// all gives hearts.
		/// </summary>
		public int IntValue() {
			switch (value) {
				case CardSuitSelection.diamonds:
					return 2;
				case CardSuitSelection.clubs:
					return 3;
				case CardSuitSelection.spades:
					return 4;
				default:
					return 1;
			}
		}

		/// <summary>
		/// Meant for the toggles' change events, so table filtering re-runs.
		/// </summary>
		public void OnToggleSelect() {
			if (onSelectionChanged != null)
				onSelectionChanged();
		}
	}
}
