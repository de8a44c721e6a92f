/*
 * Keeps a list of pooled room buttons in step with the room list it is given. It reuses existing
 * buttons, returns surplus ones to the pool and takes new ones from the pool as needed. Each
 * button's click goes through OnClick to the serialized onClick event. The "no rooms" text is
 * shown when the list is null, or when the object is enabled with nothing spawned.
 */
using NLPool;
using SimpleLocalizator;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Класс , который отображает на экране кнопки комнат
    /// </summary>
    public class RoomsVisualizer : MonoBehaviour
    {
        /// <summary>
        /// Родительский объект для размещения кнопок комнат
        /// </summary>
        [SerializeField]
        private RectTransform roomsParent;
        /// <summary>
        /// Id префаба кнопки комнаты
        /// </summary>
        [SerializeField]
        private int prefabId;
        /// <summary>
        /// Текстовый объект, отображающий отсутствие кнопок комнат
        /// </summary>
        [SerializeField]
        private Text noRoomsText;


        /// <summary>
        /// The serializable UnityEvent subclass lets a room handler be wired in the Inspector.
        /// </summary>
        [Serializable]
        public class RoomEvent : UnityEvent<Room>
        {
        }

        public RoomEvent onClick;

        void OnEnable()
        {
            // Shows the no-rooms text instantly, with zero fade time, when no buttons exist.
            if (spawned.Count == 0)
                noRoomsText.CrossFadeAlpha(1f, 0f, true);
        }
        public void SetRooms(List<Room> rooms)
        {
            // A null list destroys all buttons and shows the text. An empty list instead hides the
            // text and returns every button to the pool in the trimming step below.
            if (rooms == null)
            {
                ClearAllButtons();
                noRoomsText.CrossFadeAlpha(1f, 0f, true);
                return;
            }

            noRoomsText.CrossFadeAlpha(0f, 0f, true);

            // Outside play mode only the text is updated, and no buttons are spawned.
            if (!Application.isPlaying)
                return;

            // Example: with 5 buttons spawned and 3 rooms, the buttons at indexes 3 and 4 lose
            // their handler and go back to the pool, and RemoveRange(3, 2) drops them from the
            // list.
            if (spawned.Count > rooms.Count)
            {
                for (int i = rooms.Count; i < spawned.Count; i++)
                {
                    spawned[i].onClick = null;
                    spawned[i].GetComponent<PoolObject>().Return();
                }

                spawned.RemoveRange(rooms.Count, spawned.Count - rooms.Count);
            }

            RoomButton b;
            for (int i = 0; i < rooms.Count; i++)
            {
                // True when index i has no button yet, so one is taken from the pool and hooked to
                // OnClick.
                if (spawned.Count - 1 < i)
                {
                    var go = PoolManager.Get(prefabId).gameObject;
                    go.transform.SetParent(roomsParent);
                    go.transform.localScale = Vector3.one;
                    b = go.GetComponent<RoomButton>();
                    b.onClick = OnClick;
                    spawned.Add(b);
                }
                else
                {
                    b = spawned[i];
                }
                // Assigning room refreshes the button's texts.
                b.room = rooms[i];
            }
        }

        /// <summary>
        /// Отображённый на экране кнопки комнат
        /// </summary>
        private List<RoomButton> spawned = new List<RoomButton>();
        /// <summary>
        /// Unlike trimming, this destroys buttons instead of returning them. It also destroys any
        /// PoolObject found under this object.
        /// </summary>
        private void ClearAllButtons()
        {
            for (int i = 0; i < spawned.Count; i++)
            {
                Destroy(spawned[i].gameObject);
            }

            spawned.Clear();
            if (transform.childCount > 0)
            {
                PoolObject[] children = GetComponentsInChildren<PoolObject>();
                for (int j = 0; j < children.Length; j++)
                {
                    Destroy(children[j].gameObject);
                }
            }
        }


        void Start()
        {
            ClearAllButtons();
        }


        /// <summary>
        /// Forwards the button's Action callback to the Inspector-wired event.
        /// </summary>
        private void OnClick(Room room)
        {
            onClick.Invoke(room);
        }
    }
}
