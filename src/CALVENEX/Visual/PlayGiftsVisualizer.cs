/*
 * Builds the list of gift shop items from AchievmentsManager.gifts. It takes one pooled
 * GiftShopItem per gift whose sprite asset is loaded, and forwards item presses through the
 * serialized onClick event. The whole list is rebuilt when the gifts event fires, when Open is
 * called, and on the first enable. Profile and player-count changes only re-price the existing
 * items, passing the count property to each one.
 */
using System;
using System.Collections.Generic;
using CALVENEX.Achievements;
using CALVENEX.AssetSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using NLPool;

namespace CALVENEX.Visual
{
    public class PlayGiftsVisualizer : MonoBehaviour
    {
        [SerializeField] int prefabId;
        [SerializeField] RectTransform itemParent;
        [SerializeField] ClickEvent onClick;

        [Serializable]
        public class ClickEvent : UnityEvent<GiftShopItem> { }

        /// <summary>
        /// Set by the first OnGifts call, so later enables skip the rebuild and rely on the onGifts
        /// event.
        /// </summary>
        bool init;
        bool local;

        /// <summary>
        /// Items taken from the pool and parented under itemParent. They stay here until OnGifts
        /// returns them to the pool.
        /// </summary>
        List<GiftShopItem> spawned = new List<GiftShopItem>();

        /// <summary>
        /// When local, this is all players minus one, clamped to 0..maxPlayers. For example, 4
        /// players gives 3, and 1 player gives 0. When not local it is always 1.
        /// </summary>
        int count
        {
            get { return local ? Mathf.Clamp(AziPlayer.allPlayers.Count - 1, 0, CoreManager.table.maxPlayers) : 1; }
        }

        void OnEnable()
        {
            AchievmentsManager.onGifts += OnGifts;
            CoreManager.onProfileChanged += OnProfileRefresh;
            AziPlayer.onAllPlayersCountChanged += OnPlayersCountRefresh;

            if (!init)
                OnGifts();
        }

        void OnDisable()
        {
            AchievmentsManager.onGifts -= OnGifts;
            CoreManager.onProfileChanged -= OnProfileRefresh;
            AziPlayer.onAllPlayersCountChanged -= OnPlayersCountRefresh;
        }

        public void Open(bool local)
        {
            this.local = local;
            OnGifts();
        }

        void OnPlayersCountRefresh()
        {
            OnProfileRefresh();
        }

        void OnProfileRefresh()
        {
            for (int i = 0; i < spawned.Count; i++)
            {
                spawned[i].RefreshPrice(count);
            }
        }

        void OnGifts()
        {
            init = true;

            Logger.Log("PlayGiftsVisualizer: refresh.");

            // Clearing onPress before Return keeps a reused pooled item from still calling OnPress
            // here.
            if (spawned.Count > 0)
            {
                for (int i = 0; i < spawned.Count; i++)
                {
                    spawned[i].onPress = null;
                    spawned[i].GetComponent<PoolObject>().Return();
                }

                spawned.Clear();
            }

            for (int i = 0; i < AchievmentsManager.gifts.Count; i++)
            {
                AssetSprite spriteAsset = AssetManager.GetAssetSpriteLink(AchievmentsManager.gifts[i].link);

                // Gifts without a loaded sprite are skipped, so spawned can hold fewer items than
                // the gifts list.
                if (spriteAsset != null && spriteAsset.sprite != null)
                {
                    GiftShopItem item = PoolManager.Get(prefabId).gameObject.GetComponent<GiftShopItem>();
                    item.transform.SetParent(itemParent, false);
                    item.transform.localScale = Vector3.one;
                    item.gift = AchievmentsManager.gifts[i];
                    item.onPress = OnPress;
                    spawned.Add(item);
                }
            }

            // Prices are set only after every item exists, so each one gets the current count.
            OnProfileRefresh();
        }

        void OnPress(GiftShopItem item)
        {
            onClick.Invoke(item);
        }
    }
}
