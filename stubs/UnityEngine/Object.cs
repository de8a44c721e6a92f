// Stand-in for Unity's UnityEngine.Object, ScriptableObject and the serialization attributes (engine replacement; see README).
using System;

namespace UnityEngine {
	public partial class Object {
		private static int nextId;
		private readonly int instanceId = ++nextId;
		internal bool destroyed;
		internal bool destroyQueued;
		private string objectName = string.Empty;

		// A component has its GameObject's name.
		public string name {
			get { return this is Component c && c.go != null ? c.go.name : objectName; }
			set {
				if (this is Component c && c.go != null) c.go.name = value; else objectName = value;
			}
		}

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static implicit operator bool(Object o) { return IsAlive(o); }

		public static bool operator ==(Object a, Object b) {
			bool aNull = !IsAlive(a), bNull = !IsAlive(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }

		public override int GetHashCode() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		// Unity destroys at the end of the frame (or after t seconds).
		public static void Destroy(Object obj, float t) {
			if (!IsAlive(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		internal virtual void DestroyNow() { destroyed = true; }

		// A scene load here keeps every object, so there is nothing to mark.
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object {
			foreach (GameObject go in EngineLoop.AllObjects()) {
				if (!go.activeInHierarchy) continue;
				if (go is T g) return g;
				Component c = go.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		private static Object Instantiate(Object original, Transform parent) {
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			// A non-Component original is cast to GameObject, so instantiating a ScriptableObject
			// throws InvalidCastException here, while Unity's Instantiate copies any Object,
			// ScriptableObjects included.
			GameObject src = original is Component oc ? oc.gameObject : (GameObject)original;
			GameObject clone = Cloner.Clone(src, parent);
			clone.name = src.name + "(Clone)";
			if (original is Component comp) return clone.GetComponents(comp.GetType())[Array.IndexOf(src.GetComponents(comp.GetType()), comp)];
			return clone;
		}
	}

	public partial class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type) {
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = string.Empty;
			SceneFill.Fill(so, null);
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}
	}

	public sealed partial class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public partial class PropertyAttribute : Attribute { }

	public sealed partial class HeaderAttribute : PropertyAttribute {
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	public sealed partial class SpaceAttribute : PropertyAttribute {
		public readonly float height;
		public SpaceAttribute() { height = 8f; }
		public SpaceAttribute(float height) { this.height = height; }
	}

	public sealed partial class RangeAttribute : PropertyAttribute {
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class CreateAssetMenuAttribute : Attribute {
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
