/*
 * Shows one room's localized name and bet range, and reports clicks together with that room.
 * Setting room refreshes both texts at once.
 */
using SimpleLocalizator;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace CALVENEX.Visual
{
    public class RoomButton : MonoBehaviour
    {
        /// <summary>
        /// Текст названия комнаты
        /// </summary>
        [SerializeField]
        private Text roomNameText;

        /// <summary>
        /// Текст ставок на стол (мин - макс)
        /// </summary>
        [SerializeField]
        private Text betRoomText;

        private Room _room;
        
        public Action<Room> onClick;

        public Room room
        {
            get
            {
                return _room;
            }
            set
            {
                _room = value;
                // The setter needs a non-null room. For example, minBet 100 and maxBet 500 display
                // as "100/500".
                roomNameText.text = value.name(LanguageManager.currentLanguage);
                betRoomText.text = value.minBet.ToString() + "/" + value.maxBet.ToString();
            }
        }
     
        public void OnClick()
        {
            // Passes the last assigned room. The click is ignored when nothing listens.
            onClick?.Invoke(room);
        }
    }
}
