using CALVENEX.Visual;
using SimpleLocalizator;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX
{
    /// <summary>
    /// Класс представляет собой контроллер отображения вкладки магазина
    /// </summary>
    public class MainScreenShopController : MonoBehaviour
    {
        /// <summary>
        /// id метки в локализации для надписи "чипсы"
        /// </summary>
        [SerializeField]
        private int chipsTextLabelID;

        /// <summary>
        /// id метки в локализации для надписи "обмен"
        /// </summary>
        [SerializeField]
        private int exchangeTextLabelID;

        /// <summary>
        /// Ссылка на текстовый объект отображения названия категории
        /// </summary>
        [SerializeField]
        private MultiLanguageTextBase categoryText;

        /// <summary>
        /// Ссылка на тогл чипзов
        /// </summary>
        [SerializeField]
        private Toggle chipsToggle;

        /// <summary>
        /// Ссылка на тогл обмена
        /// </summary>
        [SerializeField]
        private Toggle exchangeToggle;
        /// <summary>
        /// Статус категории магазина
        /// </summary>
        [SerializeField]
        private ShopContentType _state;
        /// <summary>
        /// Ссылка на скрипт отображения контента внутри магазина
        /// </summary>
        [SerializeField]
        private ShopController shopController;

        /// <summary>
        /// Метод получения id метки
        /// </summary>
        private int GetLabelID()
        {
            // Any value other than exchange falls back to the chips label.
            switch (state)
            {
                case ShopContentType.chips:
                    return chipsTextLabelID;
                case ShopContentType.exchange:
                    return exchangeTextLabelID;
                default:
                    return chipsTextLabelID;
            }
        }


        /// <summary>
        /// Статус магазина
        /// </summary>
        public ShopContentType state
        {
            get
            {
                return _state;
            }
            set
            {
                // The toggles and the category caption are both derived from the state, so they
                // cannot disagree after a set.
                _state = value;
                chipsToggle.isOn = state == ShopContentType.chips;
                exchangeToggle.isOn = state == ShopContentType.exchange;
                categoryText.labelID = GetLabelID();
            }
        }


        /// <summary>
        /// Метод установки категории по её id из json - дессириализованного класса
        /// </summary>
        public void SetCategory(int category)
        {
            // Category ids come from deserialized data. Only 0 maps to chips and 2 to exchange;
            // every other id, including 1, also shows chips.
            switch (category)
            {
                case 0:
                    state = ShopContentType.chips;
                    break;
                case 2:
                    state = ShopContentType.exchange;
                    break;
                default:
                    state = ShopContentType.chips;
                    break;
            }
        }

        /// <summary>
        /// Self-assignment runs the setter so inspector edits update the toggles and caption, and
        /// the shop content is then redrawn from the new toggle values.
        /// </summary>
        private void OnValidate()
        {
            state = state;
            shopController.Refresh();
        }

        /// <summary>
        /// Reapplies the stored state each time the object is enabled, so the toggles and caption
        /// match it again.
        /// </summary>
        private void OnEnable()
        {
            state = state;
        }
    }
}
