// Stand-in for Unity's UnityEngine.UI (Graphic, Text, Image, Button, Toggle, InputField, ScrollRect, effects) and CanvasGroup (engine replacement; see README).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine {
	public sealed partial class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}

namespace UnityEngine.EventSystems {
	public abstract partial class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI {
	using UnityEngine.EventSystems;

	public abstract partial class Graphic : UIBehaviour {
		public Color color { get; set; } = Color.white;

		// The renderer's alpha that CrossFadeAlpha sets (the colour stays as it is, as in Unity); the fade finishes at once.
		public float crossFadeAlpha { get; private set; } = 1f;

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { crossFadeAlpha = alpha; }
	}

	public abstract partial class MaskableGraphic : Graphic { }

	public partial class Text : MaskableGraphic {
		private string textValue = string.Empty;
		public virtual string text { get { return textValue; } set { textValue = value ?? string.Empty; } }
	}

	public partial class Image : MaskableGraphic {
		public Sprite sprite { get; set; }
	}

	public partial class Selectable : UIBehaviour {
		public bool interactable { get; set; } = true;
	}

	public partial class Button : Selectable {
		[Serializable]
		public partial class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public partial class Toggle : Selectable {
		[Serializable]
		public partial class ToggleEvent : UnityEvent<bool> { }

		private bool on;
		private ToggleGroup groupValue;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		// Setting a new value fires onValueChanged; turning on switches the group's other toggles off.
		public bool isOn {
			get { return on; }
			set {
				if (on == value) return;
				if (!value && groupValue != null && !groupValue.allowSwitchOff && groupValue.ActiveCount() == 1) return;
				on = value;
				if (value && groupValue != null) groupValue.TurnOthersOff(this);
				onValueChanged.Invoke(value);
			}
		}

		public ToggleGroup group {
			get { return groupValue; }
			set {
				if (groupValue != null) groupValue.toggles.Remove(this);
				groupValue = value;
				if (value == null) return;
				value.toggles.Add(this);
				if (on) value.TurnOthersOff(this);
			}
		}
	}

	public partial class ToggleGroup : UIBehaviour {
		internal readonly List<Toggle> toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }

		internal int ActiveCount() { return toggles.FindAll(t => t.isOn).Count; }

		internal void TurnOthersOff(Toggle keep) {
			bool allow = allowSwitchOff;
			allowSwitchOff = true;
			foreach (Toggle t in toggles.ToArray()) {
				if (t != keep) t.isOn = false;
			}
			allowSwitchOff = allow;
		}
	}

	public partial class InputField : Selectable {
		private string textValue = string.Empty;
		public string text { get { return textValue; } set { textValue = value ?? string.Empty; } }
	}

	public partial class ScrollRect : UIBehaviour {
		public RectTransform content { get; set; }
	}

	public partial class BaseMeshEffect : UIBehaviour { }

	public partial class Shadow : BaseMeshEffect { }

	public partial class Outline : Shadow { }
}
