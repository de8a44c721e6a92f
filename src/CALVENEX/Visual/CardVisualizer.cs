using UnityEngine;

namespace CALVENEX.Visual {
	/// <summary>
	/// Shows one card, face or back, on a sprite renderer; subclasses draw it their own way.
	/// </summary>
	public class CardVisualizer : MonoBehaviour {
		[SerializeField]
		private SpriteRenderer spriteRenderer;

		private Card _card;
		private bool _shirt;

		public Card card {
			get {
				return _card;
			}
			set {
				_card = value;
				Refresh();
			}
		}

		public bool shirt {
			get {
				return _shirt;
			}
			set {
				_shirt = value;
				OnShirtSet();
				Refresh();
			}
		}

		/// <summary>
		/// The back while shirt is set, else the card's face from the card library.
		/// </summary>
		protected Sprite cardSprite {
			get {
				return shirt ? CardSpriteLibrary.shirt : CardSpriteLibrary.GetCardSprite(card);
			}
		}

		protected virtual void OnShirtSet() {
		}

		protected virtual void Refresh() {
			if (spriteRenderer != null)
				spriteRenderer.sprite = cardSprite;
		}
	}
}
