/*
 * Reports which player-count filter is chosen by scanning a fixed list of value–toggle pairs, and
 * turns that choice into a seat count. UI toggles call OnToggleSelect, which notifies subscribers
 * of onSelectionChanged. Those subscribers then read value or IntValue again, so the widget stores
 * no selection of its own.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Виджет настройки фильтрации столов по количеству игроков
    /// </summary>
    public class PlayersCountSelectionWidget : MonoBehaviour
    {
        /// <summary>
        /// Вызывается при изменении состояния виджета
        /// </summary>
        public Action onSelectionChanged;
        /// <summary>
        /// Pairs a filter value with the Toggle that selects it. The constructor leaves toggle
        /// null, so it has to be assigned in the Inspector.
        /// </summary>
        [Serializable]
        public struct PlayersCountToggle
        {
            public PlayersCountSelection count;
            public Toggle toggle;
            public PlayersCountToggle(PlayersCountSelection count)
            {
                this.count = count;
                this.toggle = null;
            }
        }


        /// <summary>
        /// The order of entries matters, because value returns the first entry whose toggle is on.
        /// </summary>
        [SerializeField]
        private PlayersCountToggle[] toggles = new PlayersCountToggle[]{
            new PlayersCountToggle(PlayersCountSelection.three),
            new PlayersCountToggle(PlayersCountSelection.five),
            new PlayersCountToggle(PlayersCountSelection.eight)
        };
        
        /// <summary>
        /// Выбранное значение
        /// </summary>
        public PlayersCountSelection value
        {
            get
            {
                for (int i = 0; i < toggles.Length; i++)
                {
                    // Every entry needs its toggle assigned before value is read.
                    if (toggles[i].toggle.isOn)
                    {
                        return toggles[i].count;
                    }
                }
                // When no toggle is on, the result is all, meaning no filter.
                return PlayersCountSelection.all;
            }
        }
        
        /// <summary>
        /// Выбранное значение в виде числа игроков за столом
        /// </summary>
        public int IntValue()
        {
            switch (value)
            {
                case PlayersCountSelection.three:
                    return 3;
                case PlayersCountSelection.five:
                    return 5;
                case PlayersCountSelection.eight:
                    return 8;
                // all and any other value map to 8, so with no toggle on IntValue returns 8.
                default:
                    return 8;
            }
        }

        /// <summary>
        /// Meant to be wired to the toggles' change events. Nothing happens when there are no
        /// subscribers.
        /// </summary>
        public void OnToggleSelect()
        {
            onSelectionChanged?.Invoke();
        }

    }
}
