/*
 * Shows a card as a UI image with two flags. isOn makes the image visible. isActive takes effect
 * only while the card is on: it swaps the shadow for an outline and starts an endless up-and-down
 * bob. OnEnable builds the paused, looping tween and resets both flags. Refresh sets the sprite,
 * turns the card on and reapplies isActive so its effects match the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace CALVENEX.Visual
{
    public class UICardVisualizer : CardVisualizer
    {
        [SerializeField] private Image _myImage;
        [SerializeField] Outline effect;
        [SerializeField] Shadow shadow;
        [SerializeField] Image outlineBack;
        [SerializeField] private float startTimeOffset = 0f;
        [SerializeField, Header("Animation settings")] private float targetOffset = 1f;
        [SerializeField] private float duration = 2f;

        /// <summary>
        /// Built in OnEnable and killed in OnDisable; both setters reach it through Animate.
        /// </summary>
        private Sequence sequence;
        private Image myImage { get { return _myImage; } }
        private bool _isOn;
        public bool isOn
        {
            get => _isOn;
            set
            {
                _isOn = value;
                myImage.color = isOn ? Color.white : Color.clear;
                if (!isOn)
                {
                    // Hiding the card also drops its outline and bob.
                    isActive = false;
                }
            }
        }
        private bool _isActive;
        public bool isActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                if (isActive)
                {
                    // While off, true is stored but no visuals change; a later Refresh applies it
                    // through isActive = isActive.
                    if (isOn)
                    {
                        effect.enabled = true;
                        outlineBack.enabled = true;
                        shadow.enabled = false;
                        Animate(true);
                    }
                }
                else
                {
                    shadow.enabled = true;
                    effect.enabled = false;
                    outlineBack.enabled = false;
                    Animate(false);
                }
            }
        }


        private void OnEnable()
        {
            sequence = DOTween.Sequence();
            // Moves local Y from its current value to targetOffset over duration. The Yoyo loop
            // with -1 bounces back and forth endlessly.
            sequence.Append(transform.DOLocalMoveY(targetOffset, duration));
            // Held paused until Animate(true) restarts it.
            sequence.Pause();
            sequence.SetLoops(-1, LoopType.Yoyo);
            sequence.SetDelay(startTimeOffset);
            isOn = false;
            isActive = false;
        }

        /// <summary>
        /// The bob goes back to its start and is dropped; OnEnable builds a new one.
        /// </summary>
        private void OnDisable()
        {
            sequence.Rewind();
            sequence.Kill();
        }

        private void Animate(bool animate)
        {
            if (animate)
            {
                // Plays the bob from its beginning.
                sequence.Restart();
            }
            else
            {
                // Returns the card to its start position and stops the bob.
                sequence.Rewind();
            }
        }
        protected override void OnShirtSet()
        {
            // A card that shows its shirt loses its active highlight.
            if (shirt && isActive)
            {
                isActive = false;
            }
        }
        protected override void Refresh()
        {
            myImage.sprite = cardSprite;
            isOn = true;
            // Assigning the value to itself reruns the setter, so outline, shadow and bob follow
            // the card now being on.
            isActive = isActive;
        }


    }
}
