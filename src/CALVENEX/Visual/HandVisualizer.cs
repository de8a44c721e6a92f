using System.Collections.Generic;
using NLPool;
using UnityEngine;

namespace CALVENEX.Visual {
	/// <summary>
	/// Holds the cards of a hand and shows them in a row of pooled card items, faces or backs.
	/// </summary>
	public class HandVisualizer : MonoBehaviour {
		[SerializeField]
		private int prefabId;
		[SerializeField]
		private float spacing = 0.5f;

		protected List<Card> cards = new List<Card>();
		protected List<CardVisualizer> items = new List<CardVisualizer>();

		/// <summary>
		/// Shows the given cards face up; null clears the hand.
		/// </summary>
		public void Refresh(List<Card> newCards) {
			cards = newCards != null ? new List<Card>(newCards) : new List<Card>();
			Show(cards.Count, false);
		}

		/// <summary>
		/// Shows count backs, for a hand whose faces are hidden.
		/// </summary>
		public void Refresh(int count) {
			cards.Clear();
			Show(count < 0 ? 0 : count, true);
		}

		/// <summary>
		/// Puts a played card on the hand; it lands straight in its slot rather than flying from
		/// the given position.
		/// </summary>
		public void AddCard(Card card, Vector2 from, bool local) {
			Logger.Log("HandVisualizer: " + name + " adds " + card + (local ? " from the local hand." : " from a seat."));
			cards.Add(card);
			Show(cards.Count, false);
		}

		/// <summary>
		/// World position of the card's item, or of the hand when it does not hold the card.
		/// </summary>
		public Vector2 GetCardPos(Card card) {
			int i = cards.IndexOf(card);
			return i >= 0 && i < items.Count ? items[i].transform.position : transform.position;
		}

		/// <summary>
		/// Keeps exactly count items, centred in a row, backs or the held cards' faces.
		/// </summary>
		protected void Show(int count, bool shirt) {
			while (items.Count > count) {
				items[items.Count - 1].GetComponent<PoolObject>().Return();
				items.RemoveAt(items.Count - 1);
			}
			while (items.Count < count) {
				PoolObject obj = PoolManager.Get(prefabId);
				if (obj == null)
					return;
				obj.transform.SetParent(transform, false);
				obj.transform.localScale = Vector3.one;
				items.Add(obj.GetComponent<CardVisualizer>());
			}
			for (int i = 0; i < items.Count; i++) {
				items[i].transform.localPosition = new Vector3((i - (count - 1) * 0.5f) * spacing, 0f, 0f);
				items[i].shirt = shirt;
				if (!shirt)
					items[i].card = cards[i];
			}
		}
	}
}
