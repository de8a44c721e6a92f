/*
 * Shows an icon for each of the player's unlocked achievements, using pooled items placed under
 * itemParent. While enabled it listens to AchievmentsManager.onAchieves, and it also refreshes as
 * soon as it is enabled. Only achievements with a non-blank link whose sprite resolves get an
 * item.
 */
using UnityEngine;
using NLPool;
using System.Collections.Generic;
using System.Linq;
using NLExtensions;

namespace CALVENEX.Achievements
{
    public class AchievmentsVisualizer : MonoBehaviour
    {
        [SerializeField]
        int prefabId;

        [SerializeField]
        Transform itemParent;

        /// <summary>
        /// Set by OnRefresh, so Start does not rebuild again after OnEnable has done so.
        /// </summary>
        bool init = false;
        List<GameObject> spawned = new List<GameObject>();

        void OnEnable()
        {
            AchievmentsManager.onAchieves += OnRefresh;
            OnRefresh();
        }

        void OnDisable()
        {
            AchievmentsManager.onAchieves -= OnRefresh;
        }

        public void Open()
        {
            // Counts catalogue achievements with ids below 500 and refreshes only if there are
            // more than spawned items.
            int newCount = AchievmentsManager.achieves.Count(x => x.id < 500);
            if (newCount > spawned.Count)
            {
                OnRefresh();
            }
        }

        void Start()
        {
            if(!init)
            {
                OnRefresh();
            }
        }

        void OnRefresh()
        {
            init = true;
            // Only counts are compared: a different set of the same size is not rebuilt.
            if (spawned.Count != AchievmentsManager.userAchieves.Count)
            {
                if(spawned.Count > 0)
                {
                    for (int i = 0; i < spawned.Count; i++)
                    {
                        // Items go back to the pool before the list is respawned.
                        spawned[i].GetComponent<PoolObject>().Return();
                    }
                    spawned.Clear();
                }

                for (int i = 0; i < AchievmentsManager.userAchieves.Count; i++)
                {
                    if (!AchievmentsManager.userAchieves[i].link.IsNullOrWhitespace())
                    {
                        Sprite sp = AssetSystem.AssetManager.GetSpriteLink(AchievmentsManager.userAchieves[i].link);
                        if (sp != null)
                        {
                            Spawn(sp);
                        }
                    }
                }
            }
        }

        void Spawn (Sprite sprite)
        {
            GameObject go = PoolManager.Get(prefabId).gameObject;
            // Passing false keeps the prefab's local layout rather than its world position.
            go.transform.SetParent(itemParent, false);
            go.transform.localScale = Vector3.one;
            go.GetComponent<AchievmentItem>().sprite = sprite;
            spawned.Add(go);
        }
    }
}
