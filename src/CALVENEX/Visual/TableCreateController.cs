using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Контроллер настройки создания нового стола
    /// </summary>
    public class TableCreateController : MonoBehaviour
    {
        /// <summary>
        /// Виджет настройки ставки
        /// </summary>
        public IntRangeSlider betSlider;
        /// <summary>
        /// Виджет настройки колчиества игроков
        /// </summary>
        [SerializeField]
        private PlayersCountSelectionWidget playersCount;
        /// <summary>
        /// Переключатель создания приватного стола или нет
        /// </summary>
        [SerializeField]
        private Toggle privateTable;
        /// <summary>
        /// Поле ввода пароля для стола
        /// </summary>
        [SerializeField]
        private InputField passwordField;
        /// <summary>
        /// Виджет, настройки колоды для игры
        /// </summary>
        [SerializeField]
        private CardSelectionWidget cardSuit;
        /// <summary>
        /// Поле ввода названия стола
        /// </summary>
        [SerializeField]
        private InputField tableNameField;

        /// <summary>
        /// Reads and writes the input field directly, with no copy kept.
        /// </summary>
        public string tableName
        {
            get
            {
                return tableNameField.text;
            }
            set
            {
                tableNameField.text = value;
            }
        }

        /// <summary>
        /// After filtering, names shorter than 4 characters are padded with '*'. For example, "ab"
        /// becomes "ab**".
        /// </summary>
        public void OnEndEditName()
        {
            tableNameField.text = SLF.SLFManager.Replace(tableNameField.text);
            if (tableNameField.text.Length < 4)
            {
                tableNameField.text +=
                    new string('*', 4 - tableNameField.text.Length);
            }
        }
        
        /// <summary>
        /// Builds a new Table from the current widget values on every read. The private flag is
        /// passed as 1 or 0.
        /// </summary>
        public Table value
        {
            get
            {
                return new Table(
                    cardSuit.IntValue(),
                    betSlider.value,
                    playersCount.IntValue(),
                    privateTable.isOn ? 1 : 0,
                    passwordField.text,
                    tableNameField.text);
            }
        }
    }
}
