using AssetsShared;
using CALVENEX.Achievements;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Класс отвечающий за отображение главного экрана
    /// </summary>
    public class MainScreenProfileController : MonoBehaviour
    {
        /// <summary>
        /// Ссылка на скрин с достижением
        /// </summary>
        [SerializeField]
        private GameObject achievmentsScreen;
        /// <summary>
        /// Ссылка на скрин с аватарками
        /// </summary>
        [SerializeField]
        private GameObject avatarsScreen;
        /// <summary>
        /// Ссылка на скрин с подаркаим пользователя
        /// </summary>
        [SerializeField]
        private GameObject giftsScreen;
        /// <summary>
        /// Ссылка на скрин со всеми подарками
        /// </summary>
        [SerializeField]
        private GameObject giftShopScreen;
        /// <summary>
        /// Ссылка на скроллрект
        /// </summary>
        [SerializeField]
        private ScrollRect scrollRect;
        /// <summary>
        /// Состояние
        /// </summary>
        [SerializeField]
        private ProfileState _state;

        [SerializeField]
        private AvatarsVisualizer avatarsVisualizer;
        [SerializeField]
        private AchievmentsVisualizer achievVisualizer;
        [SerializeField]
        private GiftsVisualizer giftsVisualizer;
        [SerializeField]
        private UserGiftsVisualizer userGiftsVisualizer;

        /// <summary>
        /// Тогл на аватарки
        /// </summary>
        [SerializeField]
        private Toggle avatarsToggle;
        /// <summary>
        /// Тогл на достижения
        /// </summary>
        [SerializeField]
        private Toggle achieveToggle;
        /// <summary>
        /// Тогл на подарки
        /// </summary>
        [SerializeField]
        private Toggle giftsToggle;
        /// <summary>
        /// Тогл НА магазин подарков
        /// </summary>
        [SerializeField]
        private Toggle giftShopToggle;

        /// <summary>
        /// Setting the state shows exactly one of the four screens and points the scroll rect at
        /// it. Every state change should go through this setter so the visibility and the scroll
        /// target stay in step.
        /// </summary>
        public ProfileState state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                
                //окна просто вкл выкл
                achievmentsScreen.SetActive(state == ProfileState.achievments);
                // Each screen is active only when its own enum value matches, so exactly one of
                // the four is shown at a time.
                avatarsScreen.SetActive(state == ProfileState.avatars);
                giftsScreen.SetActive(state == ProfileState.gifts);
                giftShopScreen.SetActive(state == ProfileState.giftShop);
                
                //скрол первый контент - активный экран
                scrollRect.content = GetScreen().GetComponent<RectTransform>();
            }
        }
     
        /// <summary>
        /// Метод отображает данные по пользователю
        /// </summary>
        public void Open(AziPlayer player = null, bool local = true, bool enableShop = true, bool firstUser = true)
        {
            //аватарки
            avatarsVisualizer.Open();
            //достижения
            achievVisualizer.Open();
            //подарки
            giftsVisualizer.Open();
            //все подарки
            userGiftsVisualizer.Open();

        }

        /// <summary>
        /// Maps the current state to its screen object, which the state setter then hands to the
        /// scroll rect as content.
        /// </summary>
        private GameObject GetScreen()
        {
            switch (state)
            {
                case ProfileState.achievments:
                    return achievmentsScreen;
                case ProfileState.avatars:
                    return avatarsScreen;
                case ProfileState.gifts:
                    return giftsScreen;
                case ProfileState.giftShop:
                    return giftShopScreen;
                default:
                    return null;
            }
        }


        //методераздачи состояния и его установки
        public void SetAchievmentsState(bool onlyToggle = false)
        {
            // With onlyToggle set, only the toggle is switched on and the state field is left
            // alone; any state change then comes from whatever handles that toggle.
            if (onlyToggle)
                achieveToggle.isOn = true;
            else
                state = ProfileState.achievments;
        }

        /// <summary>
        /// Same pattern as SetAchievmentsState, for the gift shop screen.
        /// </summary>
        public void SetAllGiftsState(bool onlyToggle = false)
        {
            if (onlyToggle)
                giftShopToggle.isOn = true;
            else
                state = ProfileState.giftShop;
        }

        /// <summary>
        /// Same pattern as SetAchievmentsState, for the user's own gifts screen.
        /// </summary>
        public void SetUserGiftsState(bool onlyToggle = false)
        {
            if (onlyToggle)
                giftsToggle.isOn = true;
            else
                state = ProfileState.gifts;
        }

        /// <summary>
        /// Same pattern as SetAchievmentsState, for the avatars screen.
        /// </summary>
        public void SetAvatarsState(bool onlyToggle = false)
        {

            if (onlyToggle)
                avatarsToggle.isOn = true;
            else
                state = ProfileState.avatars;
        }

        /// <summary>
        /// The profile always opens on the achievements screen, whatever state was saved in the
        /// inspector.
        /// </summary>
        void Start()
        {
            state = ProfileState.achievments;
        }

        /// <summary>
        /// Assigning the state to itself runs the setter, so screen visibility follows an inspector
        /// edit in the editor.
        /// </summary>
        void OnValidate()
        {
            state = state;
        }

        /// <summary>
        /// Статус экрана
        /// </summary>
        public enum ProfileState
        {
            /// <summary>
            /// достижения
            /// </summary>
            achievments,
            /// <summary>
            /// аватары
            /// </summary>
            avatars,
            /// <summary>
            /// подарки
            /// </summary>
            gifts,
            /// <summary>
            /// магазин подарков
            /// </summary>
            giftShop
        }


    }
}
