using SimpleLocalizator;
using UnityEngine;
using UnityEngine.UI;
using NLExtensions;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Класс , который отвечает за отображение магазина подарков
    /// </summary>
    public class ShopController : MonoBehaviour
    {
        /// <summary>
        /// Ссылка на группу canvas группы - чипсов
        /// </summary>
        [SerializeField]
        private CanvasGroup chipsGroup;
        /// <summary>
        /// Группа с обменом
        /// </summary>
        [SerializeField]
        private CanvasGroup exchangeGroup;
        /// <summary>
        /// Контроллер - тогл чипсов
        /// </summary>
        [SerializeField]
        private Toggle chipsToggle;
        /// <summary>
        /// Контроллер - тогл обмена
        /// </summary>
        [SerializeField]
        private Toggle exchangeToggle;
        /// <summary>
        /// Надпись с названием текущей категории магазина
        /// </summary>
        [SerializeField]
        private MultiLanguageTextUI label;
        /// <summary>
        /// Аниматор, отвечающий за перелилвание(обмена)
        /// </summary>
        [SerializeField]
        private Animator exchangeAnimator;
        /// <summary>
        /// Аниматор, отвечающий за просмотр контента тогла чипсов
        /// </summary>
        [SerializeField]
        private Animator chipsAnimator;


        /// <summary>
        /// Syncs the groups, caption and animators with the toggle state at start.
        /// </summary>
        void Start()
        {
            Refresh();
        }
        /// <summary>
        /// метод обновляет состояние заднего фона
        /// </summary>
        public void Refresh()
        {
            // Each group's visibility follows its own toggle.
            chipsGroup.Switch(chipsToggle.isOn);
            exchangeGroup.Switch(exchangeToggle.isOn);
            // Chips takes precedence when both toggles are on. When neither is on, the groups are
            // hidden and the caption and animators stay as they were.
            if (chipsToggle.isOn)
            {
                label.labelID = 56;

                // Animator parameters are set only in play mode, and only on active objects, since
                // this method also runs from the editor through the shop controller's validation.
                if (Application.isPlaying)
                {
                    if (exchangeAnimator.gameObject.activeInHierarchy)
                        exchangeAnimator.SetBool("play", false);

                    if (chipsAnimator.gameObject.activeInHierarchy)
                        chipsAnimator.SetBool("play", true);
                }
            }
            else if (exchangeToggle.isOn)
            {
                label.labelID = 58;

                if (Application.isPlaying)
                {
                    if (exchangeAnimator.gameObject.activeInHierarchy)
                        exchangeAnimator.SetBool("play", true);

                    if (chipsAnimator.gameObject.activeInHierarchy)
                        chipsAnimator.SetBool("play", false);
                }
            }
        }
    }
}
