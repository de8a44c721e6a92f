using NLExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    /// <summary>
    /// класс изменения фоновой картинки в зависимости от платформы(iOS или Android, на прочих платформах объект скрывается)
    /// </summary>
    public class PlatformImage : MonoBehaviour
    {
        /// <summary>
        /// объект, отображения спрайта для мобильной платформы IOS
        /// </summary>
        [SerializeField]
        private Sprite iosSprite;
        /// <summary>
        /// объект, отображения спрайта для мобильной платформы ANDROID
        /// </summary>
        [SerializeField]
        private Sprite androidSprite;
        /// <summary>
        /// объект отображения спрайта фона
        /// </summary>
        [SerializeField]
        private Image image;

        private void RefreshSprite()
        {
            if (TechManager.platform == Platform.iOS)
            {
                image.sprite = iosSprite;
            }
            else if (TechManager.platform == Platform.Android)
            {
                image.sprite = androidSprite;
            }
            else
            {
                // On platforms other than iOS and Android the whole object is hidden rather than
                // left with an unchanged sprite.
                gameObject.SetActive(false);
            }
        }

        void Start()
        {
            RefreshSprite();
        }
    }
}
