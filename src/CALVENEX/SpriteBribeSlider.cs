/*
 * Shows the base slider's value as a row of sprites. The first value sprites are lit and the rest
 * made transparent, and sprites on active objects fade in frame by frame rather than appearing at
 * once.
 */
using System.Collections;
using UnityEngine;

namespace CALVENEX
{
    public class SpriteBribeSlider : BribeSlider
    {
        [SerializeField] private SpriteRenderer[] bribes;
        [Range(0f, 1f), SerializeField] private float animSpeed;
        private Color offColor = new Color(1f, 1f, 1f, 0f);
        protected override void Refresh()
        {
            // Cancels fades still running from an earlier Refresh, so two coroutines never drive
            // the same sprite.
            StopAllCoroutines();
            for (int i = 0; i < bribes.Length; i++)
            {
                // For example, with value 3, sprites 0–2 are lit and sprite 3 onward is cleared.
                if (i < value)
                {
                    if (bribes[i].gameObject.activeInHierarchy)
                    {
                        StartCoroutine(Transition(bribes[i], i < value));
                    }
                    else
                    {
                        // Inactive objects cannot run coroutines, so the sprite is set fully
                        // opaque directly.
                        bribes[i].color = new Color(1, 1, 1, 1);
                    }
                }
                else
                {
                    bribes[i].color = offColor;
                }
            }
        }

        private IEnumerator Transition(SpriteRenderer sprite, bool show)
        {
            var color = sprite.color;
            // The fade starts from the sprite's current alpha. The clamp lets alpha land exactly
            // on 1 or 0, which ends the loop.
            while (sprite.color.a != (show ? 1f : 0f))
            {
                yield return null;
                color.a = Mathf.Clamp01(color.a + (show ? animSpeed : -animSpeed));
                sprite.color = color;
            }
        }
    }
}
