// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction) (engine replacement; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract partial class UnityEventBase {
		public abstract void RemoveAllListeners();
	}

	// Listeners added at run time; Invoke calls them in order.
	[Serializable]
	public partial class UnityEvent : UnityEventBase {
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		/// <summary>
		/// Clears every listener; Unity's RemoveAllListeners removes only listeners added from
		/// script and keeps persistent ones, which this stub does not have.
		/// </summary>
		public override void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke() {
			foreach (UnityAction a in listeners.ToArray()) {
				a();
			}
		}
	}

	[Serializable]
	public partial class UnityEvent<T0> : UnityEventBase {
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public override void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> a in listeners.ToArray()) {
				a(arg0);
			}
		}
	}
}
