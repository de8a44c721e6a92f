using System.Collections.Generic;

namespace CALVENEX.Visual {
	/// <summary>
	/// The local player's hand on the interface; the cards it may play are highlighted.
	/// </summary>
	public class InterfaceHandVisualizer : HandVisualizer {
		/// <summary>
		/// Highlights the held cards found in activeCards; null highlights none.
		/// </summary>
		public void RefreshActiveCards(List<Card> activeCards) {
			for (int i = 0; i < items.Count; i++) {
				UICardVisualizer item = items[i] as UICardVisualizer;
				if (item != null)
					item.isActive = activeCards != null && i < cards.Count && activeCards.Contains(cards[i]);
			}
		}
	}
}
