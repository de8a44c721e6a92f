/*
 * Shows the base slider's value as a row of UI graphics, making the first value of them opaque and
 * the rest transparent; a zero-duration CrossFadeAlpha makes each change instant.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX
{
    public sealed class UIBribeSlider : BribeSlider
    {
        [SerializeField] private MaskableGraphic[] bribes;
        protected override void Refresh()
        {
            for (int i = 0; i < bribes.Length; i++)
            {
                if (i < value)
                {
                    bribes[i].CrossFadeAlpha(1f,0f, true);
                    
                }
                else
                {
                    bribes[i].CrossFadeAlpha(0f,0f, true);
                }
            }
        }
    }
}
