/*
 * Fills a UI container with one pooled item per gift for one player. Each Open call first clears
 * the press handlers of the items already spawned and returns them to the pool, then spawns items
 * only for gifts whose asset link resolves to a sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using NLPool;
using CALVENEX.AssetSystem;

namespace CALVENEX.Visual
{
    public class PlayUserGiftsVisualizer : MonoBehaviour
    {
        [SerializeField] private int prefabId;
        [SerializeField] private RectTransform itemParent;
        private List<UserGiftItem> spawned = new List<UserGiftItem>();

        public void Open(List<Gift> gifts, int id)
        {
            Logger.Log("UserGiftsVisualizer: refresh.");
            if (spawned.Count > 0)
            {
                for (int i = 0; i < spawned.Count; ++i)
                {
                    // The handler is cleared before the return, so a reused item keeps no handler
                    // from this list.
                    spawned[i].onPress = null;
                    spawned[i].GetComponent<PoolObject>().Return();
                }
                spawned.Clear();
            }
            for (int i = 0; i < gifts.Count; i++)
            {
                var sprt = AssetManager.GetAssetSpriteLink(gifts[i].link);
                // Gifts without a sprite are skipped, so spawned can hold fewer items than gifts.
                if (sprt == null || sprt.sprite == null) continue;
                UserGiftItem itm = PoolManager.Get(prefabId).gameObject.GetComponent<UserGiftItem>();
                // Passing false keeps the item's local layout values instead of its world
                // position, and the scale is reset to one.
                itm.transform.SetParent(itemParent, false);
                itm.transform.localScale = Vector3.one;
                itm.gift = gifts[i];
                itm.SwitchButton(false);
                itm.SetPlayerId(id);
                spawned.Add(itm);
            }
        }
    }
}
