/*
 * Shows a 0–1 level by scaling this object's transform along one axis. Setting the value clamps it
 * and rescales at once, and inspector edits go through the same path.
 */
using System;
using UnityEngine;

namespace CALVENEX
{
    public class SpriteBarController : MonoBehaviour
    {
        public enum Mode
        {
            Horizontal,
            Vertical,
        }

        [SerializeField] private Mode mode;
        [SerializeField, Range(0f, 1f)] private float _value;
        public float value { get => _value; set { _value = Mathf.Clamp01(value); Refresh(); } }

        private void Refresh()
        {
            // Only the axis chosen by mode takes the value, and the other two axes keep their
            // current scale.
            transform.localScale = new Vector3(mode == Mode.Horizontal ? value : transform.localScale.x,
                mode == Mode.Vertical ? value : transform.localScale.y,
                transform.localScale.z);
        }

        private void OnValidate()
        {
            value = _value;
        }
    }
}
