/*
 * Shows the reward text for one achievement and reports clicks with itself as the argument.
 * Setting achieve rebuilds the text from a localized template, chosen by which reward amounts are
 * positive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleLocalizator;
using CALVENEX.Achievements;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Класс , который отображает кнопку достижения на главном экране
    /// </summary>
    public class SiteItem : MonoBehaviour
    {

        /// <summary>
        /// Ссылка на текстовый объект, который отображает награду за выполнение задания
        /// </summary>
        [SerializeField]
        private Text text;

        /// <summary>
        /// A value assigned here in the Inspector does not run Refresh; only the property setter
        /// does.
        /// </summary>
        [SerializeField]
        private Achieve _achieve;
        public Action<SiteItem> onClick;


        public Achieve achieve
        {
            get
            {
                return _achieve;
            }
            set
            {
                _achieve = value;
                Refresh();
            }
        }


        private void Refresh()
        {
            string str = string.Empty;
            // Example: chips 500 and aziks 10 use template 211, with {0}=500 and {1}=10. Only
            // aziks uses 213, and only chips uses 212. When neither amount is above zero, the text
            // is set empty.
            if (achieve.aziks > 0 && achieve.chips > 0)
            {
                str = LanguageManager.GetString(211);
                str = str.Replace("{0}", achieve.chips.ToString());
                str = str.Replace("{1}", achieve.aziks.ToString());
            }
            else if (achieve.aziks > 0)
            {
                str = LanguageManager.GetString(213);
                str = str.Replace("{0}", achieve.aziks.ToString());
            }
            else if (achieve.chips > 0)
            {
                str = LanguageManager.GetString(212);
                str = str.Replace("{0}", achieve.chips.ToString());
            }
            text.text = str;
        }


        public void OnClick()
        {
            // Passes the item itself, so the listener can read its achieve.
            onClick?.Invoke(this);
        }
    }

}
