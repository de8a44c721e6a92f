/*
 * Fills the BuyItem slots from a goods list by matching ids, then shows only the slots whose id
 * appears in that list. A null or empty list, or no slots, changes nothing. OnClick forwards an id
 * to onPurchasePressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CALVENEX.Payments {
	public class PaymentVisualizer : MonoBehaviour {
		[SerializeField]
		private BuyItem[] items;
		public Action<int> onPurchasePressed;

		public void SetGoods(List<GoodInfo> goods) {
			if (goods != null && goods.Count > 0 && items != null && items.Length > 0) {
				for (int i = 0; i < goods.Count; i++) {
					for (int j = 0; j < items.Length; j++) {
						if (items[j].id == goods[i].id) {
							items[j].chipsCount = goods[i].chips;
							items[j].aziksCount = goods[i].aziks;
							items[j].price = goods[i].price;
							items[j].mod = goods[i].modifier;
							break;
						}
					}
				}

				for (int i = 0; i < items.Length; i++)
					items[i].gameObject.SetActive(goods.Any(x => x.id == items[i].id));
			}
		}

		public void OnClick(int id) {
			if (onPurchasePressed != null)
				onPurchasePressed(id);
		}
	}
}
