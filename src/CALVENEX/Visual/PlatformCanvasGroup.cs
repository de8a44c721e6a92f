using NLExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Класс представляет собой канвас группу  по информации платформы
    /// </summary>
    public class PlatformCanvasGroup : MonoBehaviour
    {
        /// <summary>
        /// Ссылка на канвас мобильной игровой платформы
        /// </summary>
        [SerializeField]
        private CanvasGroup mobileCanvasGroup;
        /// <summary>
        /// ссылка на канвас ПК - платформы
        /// </summary>
        [SerializeField]
        private CanvasGroup pcCanvasGroup;
        /// <summary>
        /// Статус платформы
        /// </summary>
        [SerializeField]
        private PlatformType _platform;
        /// <summary>
        /// Активная платформа
        /// </summary>
        [SerializeField]
        private bool _active;
        /// <summary>
        /// Нужно ли автоопределение платформы при старте
        /// </summary>
        [SerializeField]
        private bool autoDetectPlatform = true;

        /// <summary>
        /// Setting active switches only the group for the current platform, and does nothing when
        /// the platform has no group.
        /// </summary>
        private bool active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                if (canvasGroup != null)
                {
                    canvasGroup.Switch(value);
                }
            }
        }

        /// <summary>
        /// Other platform values have no group, so active changes are ignored for them.
        /// </summary>
        private CanvasGroup canvasGroup
        {
            get
            {
                switch (platform)
                {
                    case PlatformType.mobile:
                        return mobileCanvasGroup;
                    case PlatformType.pc:
                        return pcCanvasGroup;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Детектор платформы
        /// </summary>
        public PlatformType platform
        {
            get
            {
                return _platform;
            }
            set
            {
                _platform = value;
                // Hides the group of the other platform, then reapplies the active flag to the
                // group of the chosen one.
                switch (platform)
                {
                    case PlatformType.mobile:
                        if (pcCanvasGroup != null)
                        {
                            pcCanvasGroup.Switch(false);
                        }
                        break;

                    case PlatformType.pc:
                        if (mobileCanvasGroup != null)
                        {
                            mobileCanvasGroup.Switch(false);
                        }
                        break;
                }

                active = active;
            }
        }

        /// <summary>
        /// Метод включает и выключает платформу
        /// </summary>
        /// <param name="value">включена ли</param>
        public void Switch(bool value)
        {
            active = value;
        }

        /// <summary>
        /// When autodetect is on, the platform is set in Awake, before any Start runs, and this
        /// overrides the inspector value.
        /// </summary>
        void Awake()
        {
            if (autoDetectPlatform)
            {
                platform = TechManager.platformType;
            }
        }

        /// <summary>
        /// Метод для редактора. Проверяет изменения параметров платформы в редакторе
        /// </summary>
        private void OnValidate()
        {
            // Runs both setters so that inspector edits show up at once in the editor.
            platform = _platform;
            active = _active;
        }
    }
}
