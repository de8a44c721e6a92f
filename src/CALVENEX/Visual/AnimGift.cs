using UnityEngine;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Класс , который отвечает за анимацию подарка
    /// </summary>
    public class AnimGift : MonoBehaviour
    {
        /// <summary>
        /// Спрайт подарка
        /// </summary>
        [SerializeField]
        private SpriteRenderer spriteRenderer;

        [SerializeField]
        private SpriteSize spriteSize;
        /// <summary>
        /// картинка по умолчанию
        /// </summary>
        [SerializeField]
        private Sprite defaultSprite;

        /// <summary>
        /// A null sprite falls back to the default, and the size is then recalculated for whichever
        /// sprite is shown.
        /// </summary>
        public void Set(Sprite sp)
        {
            spriteRenderer.sprite = sp != null ? sp : defaultSprite;
            spriteSize.Refresh();
        }
    }
}
