using System.Collections;
using System.Collections.Generic;
using NLPool;
using UnityEngine;

namespace CALVENEX.Visual {
	/// <summary>
	/// Shows a deal: count card backs land at each dealt seat's hand, stay a moment and go back
	/// to the pool; the seats' own hands then show the dealt cards.
	/// </summary>
	public class CardDealAnimator : MonoBehaviour {
		[SerializeField]
		private int prefabId;
		[SerializeField]
		private float showTime = 0.5f;

		private List<PoolObject> spawned = new List<PoolObject>();

		/// <summary>
		/// indexes are the server seat indexes that get count cards each.
		/// </summary>
		public void DealCards(int count, int[] indexes) {
			Logger.Log("CardDealAnimator: dealing " + count + " cards to " + (indexes != null ? indexes.Length : 0) + " seats.");
			Clear();
			if (indexes == null || !gameObject.activeInHierarchy)
				return;
			for (int i = 0; i < indexes.Length; i++) {
				PlayerDummy dummy = AziPlayerPlacement.dummies[AziPlayerPlacement.TransformIndex(indexes[i])];
				for (int c = 0; c < count; c++) {
					PoolObject obj = PoolManager.Get(prefabId);
					if (obj == null)
						return;
					obj.transform.SetParent(transform, false);
					obj.transform.position = new Vector3(dummy.playerPos.x + dummy.handPos.x, dummy.playerPos.y + dummy.handPos.y, 0f);
					CardVisualizer card = obj.GetComponent<CardVisualizer>();
					if (card != null)
						card.shirt = true;
					spawned.Add(obj);
				}
			}
			StopAllCoroutines();
			StartCoroutine(HideDelayed());
		}

		private IEnumerator HideDelayed() {
			yield return new WaitForSeconds(showTime);
			Clear();
		}

		private void Clear() {
			for (int i = 0; i < spawned.Count; i++)
				spawned[i].Return();
			spawned.Clear();
		}
	}
}
