using TablesAPI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Класс , который отображает кнопку для входа в стол
    /// </summary>
    public class TableButton : MonoBehaviour
    {

        [Header("Sprites")]
        /// <summary>
        /// Спрайт сердечек
        /// </summary>
        [SerializeField]
        private Sprite heartsSprite;
        /// <summary>
        /// Спрайт бубей
        /// </summary>
        [SerializeField]
        private Sprite diamondsSprite;
        /// <summary>
        /// Спрайт пиков
        /// </summary>
        [SerializeField]
        private Sprite spadesSprite;
        /// <summary>
        /// Спрайт катиков
        /// </summary>
        [SerializeField]
        private Sprite clubsSprite;

        [Header("References")]
        /// <summary>
        /// Ссылка на текстовый объект отображения названия стола
        /// </summary>
        [SerializeField]
        private Text tableNameText;
        /// <summary>
        /// Текстовый объект отображения ставки на столе
        /// </summary>
        [SerializeField]
        private Text betText;
        /// <summary>
        /// Текстовый объект отображения количества игроков за столом
        /// </summary>
        [SerializeField]
        private Text playersText;
        /// <summary>
        /// Текстовый объект отображения комиссии за сглом
        /// </summary>
        [SerializeField]
        private Text commissionText;
        /// <summary>
        /// Объект отображения картинки закрытого стола
        /// </summary>
        [SerializeField]
        private Image privateTableImage;
        /// <summary>
        /// Объект отображения картинки масти стола
        /// </summary>
        [SerializeField]
        private Image suitImage;
        /// <summary>
        /// Массив объектов , в которых будет отображен параметр цвета игрового стола
        /// </summary>
        [SerializeField]
        private Image[] fields;
        /// <summary>
        /// Текущий объект баттона UI
        /// </summary>
        [SerializeField]
        private Button button;

        /// <summary>
        /// The table and its button are kept together; setting table redraws every field.
        /// </summary>
        private Table _table;

        private TableButtonColor _color;

        /// <summary>
        /// Делегат нажатия на кнопку
        /// </summary>
        public Action<Table> onClick;

        public Table table
        {
            get
            {
                return _table;
            }
            set
            {
                _table = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            // Shows seats as current/max and the commission with a percent sign. For example, 3 of
            // 5 players and commission 2 are shown as "3/5" and "2%".
            tableNameText.text = table.tableName;
            betText.text = table.bet.ToString();
            playersText.text = table.currentPlayers + "/" + table.maxPlayers;
            commissionText.text = table.commission.ToString() + "%";

            privateTableImage.gameObject.SetActive(table.isPrivate);
            // The suit icon is hidden first and shown only for suit codes 1 to 4, so other codes
            // leave no stale icon.
            suitImage.gameObject.SetActive(false);
            switch (table.suit)
            {
                case 1:
                    suitImage.sprite = spadesSprite;
                    suitImage.gameObject.SetActive(true);
                    break;
                case 2:
                    suitImage.sprite = heartsSprite;
                    suitImage.gameObject.SetActive(true);
                    break;
                case 3:
                    suitImage.sprite = diamondsSprite;
                    suitImage.gameObject.SetActive(true);
                    break;
                case 4:
                    suitImage.sprite = clubsSprite;
                    suitImage.gameObject.SetActive(true);
                    break;
            }

            // A full table gets a non-interactable button; the visualizer checks the same
            // condition again on click.
            button.interactable = (table.currentPlayers < table.maxPlayers);
        }

        /// <summary>
        /// Метод обработки нажатия 
        /// </summary>
        public void OnClick()
        {
            onClick?.Invoke(table);
        }
    }
}
