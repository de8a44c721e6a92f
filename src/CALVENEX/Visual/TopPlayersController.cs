/*
 * Rebuilds the leaderboard from CoreManager.topPlayers on start and whenever that list changes.
 * Each previous row goes back to the pool, the first entry also fills the separate first-place
 * row, and one pooled row is created per entry. The onTopPlayersChanged subscription lasts only
 * while the object is enabled.
 */
using NLPool;
using System.Collections.Generic;
using UnityEngine;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Класс , который предоставляет возможность отображения лучших 100 игроков 
    /// </summary>
    public class TopPlayersController : MonoBehaviour
    {
        /// <summary>
        /// Ссылка на первого игрока 
        /// </summary>
        [SerializeField]
        private TopPlayerVisual first;
        /// <summary>
        /// Первая отображенная область
        /// </summary>
        [SerializeField]
        private GameObject firstArea;
        /// <summary>
        /// Отображаемые игроки
        /// </summary>
        [SerializeField]
        private Transform itemParent;
        /// <summary>
        /// индекс префаба игрока
        /// </summary>
        [SerializeField]
        private int prefabId;

        /// <summary>
        /// Rows created by the last Refresh, kept so the next Refresh can return them to the pool.
        /// </summary>
        private List<GameObject> spawned = new List<GameObject>();

        void Start()
        {
            Refresh();
        }

        void OnEnable()
        {
            CoreManager.onTopPlayersChanged += Refresh;
        }

        void OnDisable()
        {
            CoreManager.onTopPlayersChanged -= Refresh;
        }

        /// <summary>
        /// метод обновления рейтинга игроков
        /// </summary>
        void Refresh()
        {
            // All old rows are returned before rebuilding, so no row is kept across refreshes.
            if (spawned != null && spawned.Count > 0)
            {
                for (int i = 0; i < spawned.Count; i++)
                {
                    spawned[i].GetComponent<PoolObject>().Return();
                }
                spawned.Clear();
            }

            if (CoreManager.topPlayers != null && CoreManager.topPlayers.Count > 0)
            {
                firstArea.SetActive(true);
                // The first entry appears both here and as the first row of the list below.
                first.item = CoreManager.topPlayers[0];

                GameObject item;
                for (int i = 0; i < CoreManager.topPlayers.Count; i++)
                {
                    item = PoolManager.Get(prefabId).gameObject;
                    // Passing false keeps the row's local position, rotation and scale instead of
                    // its world placement.
                    item.transform.SetParent(itemParent, false);
                    item.transform.localScale = Vector3.one;
                    item.GetComponent<TopPlayerVisual>().item = CoreManager.topPlayers[i];
                    spawned.Add(item);
                }
                // Turning the parent off and on again re-runs enable callbacks on it and its new
                // children once all rows are in place.
                itemParent.gameObject.SetActive(false);
                itemParent.gameObject.SetActive(true);
            }
            else
            {
                // A null or empty list hides the first-place area, and the row list is already
                // empty at this point.
                firstArea.SetActive(false);
            }
        }
    }
}
