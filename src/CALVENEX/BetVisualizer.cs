using NLExtensions;
using UnityEngine;

namespace CALVENEX
{
    /// <summary>
    /// Класс , котоаый отвечает за отображение ставки
    /// </summary>
    [RequireComponent(typeof(TextMesh))]
    public sealed class BetVisualizer : MonoBehaviour
    {

        /// <summary>
        /// Ссылка на 3D объект который отображает ставку
        /// </summary>
        private TextMesh text;

        /// <summary>
        /// текущая ставка
        /// </summary>
        private long _value;

        /// <summary>
        /// When true, the value is shown in the LongToStrFormat style; otherwise LongToStr is used.
        /// </summary>
        [SerializeField]
        private bool formatAlpha = false;

        /// <summary>
        /// Метод , который возвращает текущую ставку
        /// </summary>
        public long valueBet
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                RefreshText();
            }
        }

        /// <summary>
        /// The TextMesh is fetched lazily, so the value can be set before Awake. RequireComponent
        /// ensures the mesh exists.
        /// </summary>
        private void RefreshText()
        {
            if (text == null)
            {
                text = GetComponent<TextMesh>();
            }
            text.text = formatAlpha ? valueBet.LongToStrFormat(false) : valueBet.LongToStr();
        }
    }

}
