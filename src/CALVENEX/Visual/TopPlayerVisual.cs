/*
 * Fills one leaderboard row from a top-player entry: rank, name, formatted chip count and
 * portrait. It colors the background differently when the entry's id matches the current profile.
 * Setting item triggers the refresh.
 */
using CALVENEX.AssetSystem;
using NLExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    public class TopPlayerVisual : MonoBehaviour
    {
        /// <summary>
        /// Номер рейтинга игрока
        /// </summary>
        [SerializeField]
        private Text numberText;
        /// <summary>
        /// Имя игрока
        /// </summary>
        [SerializeField]
        private Text nameText;
        /// <summary>
        /// количество чипсов игрока
        /// </summary>
        [SerializeField]
        private Text chipsText;
        /// <summary>
        /// Портрет игрока
        /// </summary>
        [SerializeField]
        private Image portrait;
        /// <summary>
        /// Отображение цвета ссылки на объект
        /// </summary>
        [SerializeField]
        private Image background;
        /// <summary>
        /// Ссылка на объект , представляющий собой игрока
        /// </summary>
        [SerializeField]
        private TopPlayer _item;
        /// <summary>
        /// Background for other players' rows; someColor marks the current profile's row.
        /// </summary>
        [SerializeField]
        private Color stdColor = Color.blue;
        [SerializeField]
        private Color someColor = Color.green;

        public TopPlayer item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            // A null item leaves the row as it was.
            if (item != null)
            {
                numberText.text = item.number.ToString();
                nameText.text = item.username;
                chipsText.text = item.chips.LongToStr();
                Sprite sprite = AssetManager.GetSpriteLink(item.link);
                // When no sprite is found for the link, the previous portrait is kept.
                if (sprite != null)
                {
                    portrait.sprite = sprite;
                }

                // The row whose id equals CoreManager.profile.id gets someColor, and every other
                // row gets stdColor.
                background.color = item.id == CoreManager.profile.id ? someColor : stdColor;
            }
        }
    }
}
