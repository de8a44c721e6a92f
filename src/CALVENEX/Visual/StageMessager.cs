using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Flashes the azi graphic when the game enters the join state. It fades in over transition
    /// seconds, and a coroutine fades it out again after pause seconds. Enabling resets the group
    /// to fully visible and hides the graphic.
    /// </summary>
    public class StageMessager : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private MaskableGraphic azi;
        [SerializeField] private CanvasGroup canvas;
        [SerializeField] private bool enableAzi = true;
        [SerializeField] private float pause = 2f;
        [SerializeField] private float transition = 1f;

        public void OnStageChanged(GameState state)
        {
            switch (state)
            {
                // Join is the only state handled; all other states do nothing.
                case GameState.join:

                    if (enableAzi)
                    {
                        azi.CrossFadeAlpha(1f, transition, false);
                        StartCoroutine(HideDelay(azi));
                    }
                    break;
            }
        }

        private void OnEnable()
        {
            canvas.alpha = 1f;
            azi.CrossFadeAlpha(0f, 0f, false);
        }

        private System.Collections.IEnumerator HideDelay(MaskableGraphic graphic)
        {
            // The wait starts with the fade in, so with defaults 2 and 1 the graphic is fully
            // shown for about one second and then fades out over one second.
            yield return new WaitForSeconds(pause);
            graphic.CrossFadeAlpha(0f, transition, false);
        }
    }
}
