using NLExtensions;
using NLPool;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Класс , который отвечает за отображение доступных для входа игровых столов
    /// </summary>
    public class TablesVisualizer : MonoBehaviour
    {

        /// <summary>
        /// Контейнер для игровых столов
        /// </summary>
        [SerializeField]
        private RectTransform tablesParent;
        /// <summary>
        /// PrefabID кнопки-префаба виджета для дальнейшего отображения
        /// </summary>
        [SerializeField]
        private int prefabId;
        /// <summary>
        /// Виджет , отображающий фильтрацию игровых столов в зависимости от количества игроков за столом
        /// </summary>
        [SerializeField]
        private PlayersCountSelectionWidget playersCountWidget;
        /// <summary>
        /// Виджет, отображающий фильтрацию игровых столов в зависимости от игровой колоды
        /// </summary>
        [SerializeField]
        private CardSelectionWidget cardWidget;
        /// <summary>
        /// Тогл, отображающий фильтрацию игровых столов по приватности стола 
        /// </summary>
        [SerializeField]
        private Toggle privateToggle;
        /// <summary>
        /// Тогл, отображающий фильтрацию игровых столов по их доступности для входа
        /// </summary>
        [SerializeField]
        private Toggle freeToggle;
        /// <summary>
        /// Текстовый элемент, который отображает статус - загрузка и ожидание списка столов
        /// </summary>
        [SerializeField]
        private CanvasGroup loadingText;
        /// <summary>
        /// Hidden while the buttons are rebuilt and shown again afterwards.
        /// </summary>
        [SerializeField]
        private CanvasGroup windowGroup;


        /// <summary>
        /// Полный лист всех игровых столов
        /// </summary>
        private List<Table> fullTables;

        /// <summary>
        /// Invoked only for tables that still have a free seat.
        /// </summary>
        public Action<Table> onClick;

        /// <summary>
        /// Лист кнопок игровых столов
        /// </summary>
        private List<TableButton> spawned = new List<TableButton>();
        /// <summary>
        /// лист отсортированных игровых столов
        /// </summary>
        private List<Table> sortedTables = new List<Table>();

        /// <summary>
        /// The filters re-run the sorting whenever a widget selection changes, and the loading
        /// indicator shows until data arrives.
        /// </summary>
        private void OnEnable()
        {
            playersCountWidget.onSelectionChanged += RefreshSortingTables;
            cardWidget.onSelectionChanged += RefreshSortingTables;

            loadingText.Switch(true);
        }

        private void OnDisable()
        {
            playersCountWidget.onSelectionChanged -= RefreshSortingTables;
            cardWidget.onSelectionChanged -= RefreshSortingTables;
        }

        /// <summary>
        /// Метод сортирует игровые столы описанные выше
        /// </summary>
        public void RefreshSortingTables()
        {
            // The loading indicator is hidden on every refresh, even when there are no tables.
            loadingText.Switch(false);

            sortedTables.Clear();
            // With no tables the buttons are not rebuilt, so the existing ones stay as they are.
            if (fullTables != null && fullTables.Count > 0)
            {
                bool check;
                CardSuitSelection cardWidgetValue = cardWidget.value;
                PlayersCountSelection playersCountWidgetValue = playersCountWidget.value;

                for (int i = 0; i < fullTables.Count; i++)
                {
                    check = true;
                    if (privateToggle.isOn && !fullTables[i].isPrivate)
                    {
                        check = false;
                    }

                    if (freeToggle.isOn &&
                        fullTables[i].currentPlayers >= fullTables[i].maxPlayers)
                    {
                        check = false;
                    }

                    // The suit and player-count checks run only if the table passed the earlier
                    // checks, and an "all" selection skips them.
                    if (check && (cardWidgetValue != CardSuitSelection.all))
                    {
                        check = fullTables[i].cardSuitSelection == cardWidgetValue;
                    }

                    if (check && (playersCountWidgetValue != PlayersCountSelection.all))
                    {
                        check = fullTables[i].count == playersCountWidgetValue;
                    }

                    if (check)
                    {
                        sortedTables.Add(fullTables[i]);
                    }
                }

                // Fuller tables come first. OrderBy is a stable sort, so tables with equal player
                // counts keep their original order.
                sortedTables = sortedTables.OrderByDescending(x => x.currentPlayers).ToList();
                RefreshTables(sortedTables);
            }
        }

        /// <summary>
        /// Метод установки кнопок на экран
        /// </summary>
        public void SetTables(List<Table> tables, bool onLoading = false)
        {
            // The full list is kept so that later filter changes can re-filter without new data.
            fullTables = tables;
            loadingText.Switch(onLoading);
            // A null or empty list returns every button to the pool.
            if (tables == null || tables.Count <= 0)
            {
                ClearAllButtons();
                return;
            }

            RefreshSortingTables();
        }
        /// <summary>
        /// Метод отображает игровые столы на экране
        /// </summary>
        private void RefreshTables(List<Table> tables)
        {
            // Surplus buttons lose their click handler before going back to the pool, so reused
            // buttons do not call this visualizer.
            if (spawned.Count > tables.Count)
            {
                for (int i = tables.Count; i < spawned.Count; i++)
                {
                    spawned[i].onClick = null;
                    spawned[i].GetComponent<PoolObject>().Return();
                }

                spawned.RemoveRange(tables.Count, spawned.Count - tables.Count);
            }
            windowGroup.Switch(false);
            TableButton b;
            for (int i = 0; i < tables.Count; i++)
            {
                // Buttons are reused by index; new ones are taken from the pool only past the
                // existing count.
                if (spawned.Count - 1 < i)
                {

                    var go = PoolManager.Get(prefabId).gameObject;
                    go.transform.SetParent(tablesParent);
                    go.transform.localScale = Vector3.one;
                    b = go.GetComponent<TableButton>();
                    b.onClick = OnClick;
                    spawned.Add(b);
                }
                else
                {
                    b = spawned[i];
                }
                b.table = tables[i];
            }

            windowGroup.Switch(true);
        }

        private void ClearAllButtons()
        {
            for (int i = 0; i < spawned.Count; i++)
            {
                spawned[i].onClick = null;
                spawned[i].GetComponent<PoolObject>().Return();
            }
            spawned.Clear();
        }

        /// <summary>
        /// Ignores clicks on full tables, even when a button was left interactable.
        /// </summary>
        public void OnClick(Table table)
        {
            if (onClick != null && table.currentPlayers < table.maxPlayers)
            {
                onClick(table);
            }
        }
    }
}
