// Stand-in for Unity's UnityEngine.GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform (engine replacement; see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed partial class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;
		private readonly RectTransform rectTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			// Every GameObject gets a RectTransform in this stub, while in Unity a plain
			// GameObject gets a Transform and only UI objects get a RectTransform.
			rectTransform = new RectTransform();
			rectTransform.go = this;
			rectTransform.awoken = true;
			components.Add(rectTransform);
			EngineLoop.objects.Add(this);
		}

		public Transform transform { get { return rectTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && !destroyed && (rectTransform.parent == null || rectTransform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active == value || destroyed) return;
			bool parentActive = rectTransform.parent == null || rectTransform.parent.gameObject.activeInHierarchy;
			if (!value && parentActive) HierarchyActiveChanged(false);
			active = value;
			if (value && parentActive) HierarchyActiveChanged(true);
		}

		// Runs Awake/OnEnable or OnDisable down the subtree whose active state just changed.
		internal void HierarchyActiveChanged(bool nowActive) {
			if (!active || destroyed) return;
			foreach (Component c in components.ToArray()) {
				if (nowActive) {
					c.Activate();
				} else {
					c.Deactivate();
					if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				}
				if (nowActive && !activeInHierarchy) return;
			}
			foreach (Transform child in rectTransform.children.ToArray()) child.gameObject.HierarchyActiveChanged(nowActive);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return rectTransform;
			if (type.IsAbstract) {
				Debug.LogError("Cannot add component of abstract type " + type.FullName);
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
			SceneFill.Fill(c, rectTransform);
			if (activeInHierarchy) c.Activate();
			return c;
		}

		// Adds a component for a clone: no scene values and no messages yet.
		internal Component AddComponentRaw(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return rectTransform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		internal Component[] GetComponents(Type type) {
			return components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> result = new List<T>();
			CollectInChildren(typeof(T), includeInactive, result);
			return result.ToArray();
		}

		private void CollectInChildren<T>(Type type, bool includeInactive, List<T> result) {
			if (destroyed || (!includeInactive && !activeInHierarchy)) return;
			foreach (Component c in components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) result.Add((T)(object)c);
			}
			foreach (Transform child in rectTransform.children) child.gameObject.CollectInChildren(type, includeInactive, result);
		}

		public T GetComponentInParent<T>() {
			for (Transform t = rectTransform; t != null; t = t.parent) {
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		internal override void DestroyNow() {
			if (destroyed) return;
			bool wasActive = activeInHierarchy;
			if (wasActive) HierarchyActiveChanged(false);
			DestroySubtree();
			rectTransform.SetParentRaw(null);
		}

		private void DestroySubtree() {
			foreach (Transform child in rectTransform.children.ToArray()) child.gameObject.DestroySubtree();
			for (int i = components.Count - 1; i >= 0; i--) {
				Component c = components[i];
				if (c is Behaviour b) b.enableCalled = false;
				if (c is Transform) c.destroyed = true; else c.DestroyNow();
			}
			destroyed = true;
			EngineLoop.objects.Remove(this);
		}
	}

	public partial class Component : Object {
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		internal virtual void Activate() {
			if (awoken) return;
			awoken = true;
			Messages.Send(this, "Awake");
		}

		internal virtual void Deactivate() { }

		internal override void DestroyNow() {
			if (destroyed) return;
			if (this is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Deactivate();
			if (awoken) Messages.Send(this, "OnDestroy");
			destroyed = true;
			go.components.Remove(this);
			if (this is MonoBehaviour mb) {
				mb.StopAllCoroutines();
				EngineLoop.behaviours.Remove(mb);
			}
		}
	}

	public partial class Behaviour : Component {
		private bool enabledField = true;
		[NonSerialized] internal bool enableCalled;

		public bool enabled {
			get { return enabledField; }
			set {
				if (enabledField == value) return;
				enabledField = value;
				if (destroyed || go == null || !go.activeInHierarchy) return;
				if (value) Activate(); else Deactivate();
			}
		}

		public bool isActiveAndEnabled { get { return enableCalled; } }

		internal override void Activate() {
			base.Activate();
			if (destroyed || !enabledField || enableCalled || !go.activeInHierarchy) return;
			enableCalled = true;
			Messages.Send(this, "OnEnable");
		}

		internal override void Deactivate() {
			if (!enableCalled) return;
			enableCalled = false;
			Messages.Send(this, "OnDisable");
		}
	}

	public partial class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (destroyed || !go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			EngineLoop.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine) {
			if (routine != null && routine.owner == this) routine.done = true;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in EngineLoop.coroutines) {
				if (c.owner == this) c.done = true;
			}
		}
	}

	public partial class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		[NonSerialized] private Transform parentField;
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Transform parent {
			get { return parentField; }
			set { SetParent(value, true); }
		}

		internal Transform Root() { return parentField == null ? this : parentField.Root(); }
		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// World rotation is private and read-only here; Unity's Transform exposes rotation
		/// publicly with a setter, and also makes TransformPoint and InverseTransformPoint public.
		/// </summary>
		private Quaternion rotation {
			get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
		}

		public Vector3 position {
			get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
			set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		private Vector3 TransformPoint(Vector3 p) {
			return position + rotation * Vector3.Scale(LossyScale(), p);
		}

		private Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = LossyScale();
			Vector3 d = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}

		private Vector3 LossyScale() {
			return parentField == null ? localScale : Vector3.Scale(parentField.LossyScale(), localScale);
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == parentField) return;
			Vector3 world = position;
			bool wasActive = go.activeInHierarchy;
			SetParentRaw(p);
			// Only the world position is restored in this stub; Unity's SetParent with
			// worldPositionStays also keeps the world rotation and scale by adjusting the local
			// values.
			if (worldPositionStays) position = world;
			if (wasActive != go.activeInHierarchy) go.HierarchyActiveChanged(!wasActive);
		}

		internal void SetParentRaw(Transform p) {
			if (parentField != null) parentField.children.Remove(this);
			parentField = p;
			if (p != null) p.children.Add(this);
		}
	}

	public sealed partial class RectTransform : Transform {
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Vector2 anchoredPosition {
			// This gives localPosition's x and y; in Unity anchoredPosition is measured from the
			// anchor reference point, so the two generally differ unless the anchors sit at the
			// parent's pivot.
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>
		/// With no pivot or anchors, the rect is always centred on the origin, as Unity gives only
		/// for the default pivot (0.5, 0.5). For example, a 100 by 100 sizeDelta gives x = -50 and
		/// y = -50.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y); } }
	}
}
