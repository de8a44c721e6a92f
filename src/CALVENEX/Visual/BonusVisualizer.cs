using System;
using System.Collections.Generic;
using CALVENEX.Achievements;
using NLPool;
using UnityEngine;

namespace CALVENEX.Visual {
	/// <summary>
	/// Lists the bonus tasks not yet done: site and partner-app achievements missing from the
	/// user's. A site task asks the server for its bonus; an app task opens the app's store page
	/// (the bonus comes once the app is found installed).
	/// </summary>
	public class BonusVisualizer : MonoBehaviour {
		[SerializeField]
		private int prefabId;
		[SerializeField]
		private Transform itemParent;

		private List<SiteItem> spawned = new List<SiteItem>();

		public Action onBonusReady;

		public bool hasBonus {
			get {
				return spawned.Count > 0;
			}
		}

		private void OnEnable() {
			AchievmentsManager.onAchieves += OnAchieves;
			AchievmentsManager.onAvailableApps += OnAchieves;
			OnAchieves();
		}

		private void OnDisable() {
			AchievmentsManager.onAchieves -= OnAchieves;
			AchievmentsManager.onAvailableApps -= OnAchieves;
		}

		private void OnAchieves() {
			for (int i = 0; i < spawned.Count; i++) {
				spawned[i].onClick = null;
				spawned[i].GetComponent<PoolObject>().Return();
			}
			spawned.Clear();

			foreach (Achieve a in AchievmentsManager.achieves) {
				if ((a.type == AchieveType.site || a.type == AchieveType.app) && !AchievmentsManager.userAchieves.Contains(a)) {
					PoolObject obj = PoolManager.Get(prefabId);
					if (obj == null)
						break;
					obj.transform.SetParent(itemParent, false);
					obj.transform.localScale = Vector3.one;
					SiteItem item = obj.GetComponent<SiteItem>();
					item.achieve = a;
					item.onClick = OnClick;
					spawned.Add(item);
				}
			}

			if (onBonusReady != null)
				onBonusReady();
		}

		private void OnClick(SiteItem item) {
			if (item.achieve.type == AchieveType.app)
				Application.OpenURL(item.achieve.googlePlayLink);
			else
				AchievmentsManager.AddBonus(item.achieve.id);
		}
	}
}
