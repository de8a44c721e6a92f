// Stand-in for Unity's serialization: the scene's field values, Instantiate's copy, JsonUtility and Resources assets (engine replacement; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine {
	// Which fields Unity serializes, shared by the scene fill, the clone and the JSON readers.
	internal static class Serialized {
		private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type type) {
			if (cache.TryGetValue(type, out FieldInfo[] f)) return f;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && !IsEngine(t); t = t.BaseType) {
				foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if ((fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && !fi.IsDefined(typeof(NonSerializedAttribute), false) && !fi.IsInitOnly && !fi.IsLiteral
						&& !typeof(Delegate).IsAssignableFrom(fi.FieldType)) list.Add(fi);
				}
			}
			cache[type] = f = list.ToArray();
			return f;
		}

		// The engine's own types (this stand-in): their state is not the scene's to fill.
		internal static bool IsEngine(Type t) { return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine.")); }

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static bool IsSerializableClass(Type t) {
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
				&& !t.IsArray && !t.IsGenericTypeDefinition && (t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEventBase).IsAssignableFrom(t)) && !IsList(t);
		}

		internal static object New(Type t) {
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
	}

	// The scene's part: gives every serialized field that is still null the value a scene would give.
	internal static class SceneFill {
		private static readonly HashSet<Type> filling = new HashSet<Type>();
		private const int MaxDepth = 12;
		private static int depth;

		internal static void Fill(object target, Transform owner) {
			Type type = target.GetType();
			if (depth >= MaxDepth || !filling.Add(type)) return;
			depth++;
			try {
				foreach (FieldInfo f in Serialized.Fields(type)) {
					object value = f.GetValue(target);
					if (value == null) {
						value = Make(f.FieldType, f.Name, owner);
						if (value != null) f.SetValue(target, value);
					} else if (Serialized.IsSerializableClass(f.FieldType)) {
						Fill(value, owner);
					} else if (value is IList list && !(value is Array a && a.Rank != 1)) {
						for (int i = 0; i < list.Count; i++) {
							if (list[i] != null && Serialized.IsSerializableClass(list[i].GetType())) Fill(list[i], owner);
						}
					}
				}
			} finally {
				depth--;
				filling.Remove(type);
			}
		}

		private static object Make(Type t, string name, Transform owner) {
			if (t == typeof(string)) return string.Empty;
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (Serialized.IsList(t)) return Activator.CreateInstance(t);
			// Unlike Unity, where an unassigned GameObject or component reference stays null, this
			// stub makes a new GameObject named after the field. The object is parented under the
			// owner when one is given, and a component of the field's type is added to it.
			if (t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Renderer))) {
				if (filling.Contains(t) || depth >= MaxDepth) return null;
				GameObject go = new GameObject(name);
				if (owner != null) go.transform.SetParent(owner, false);
				return t == typeof(GameObject) ? (object)go : go.AddComponent(t);
			}
			if (Serialized.IsSerializableClass(t)) {
				object o = Serialized.New(t);
				Fill(o, owner);
				return o;
			}
			return null;
		}
	}

	// Instantiate's copy: clones the hierarchy, copies serialized fields and points references inside it at the copies.
	internal static class Cloner {
		internal static GameObject Clone(GameObject src, Transform parent) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> p in map) {
				if (p.Key is Component) CopyFields(p.Key, p.Value, map);
			}
			if (parent != null) clone.transform.SetParentRaw(parent);
			if (clone.activeInHierarchy) clone.HierarchyActiveChanged(true);
			return clone;
		}

		private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(src.name);
			map[src] = go;
			if (!src.activeSelf) go.SetActive(false);
			foreach (Component c in src.components) {
				if (!c.destroyed) map[c] = go.AddComponentRaw(c.GetType());
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
			return go;
		}

		// Engine components copy all their state; the game's own copy what Unity serializes.
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				bool engine = Serialized.IsEngine(t);
				FieldInfo[] fields = engine ? t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) : null;
				if (!engine) {
					if (t != from.GetType()) continue;
					fields = Serialized.Fields(t);
				}
				foreach (FieldInfo f in fields) {
					if (f.IsInitOnly && !engine) continue;
					if (engine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))) continue;
					f.SetValue(to, Copy(f.GetValue(from), map));
				}
			}
		}

		private static object Copy(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
			// Unlike Unity's Instantiate, which copies a UnityEvent's persistent listeners, this
			// stub gives the copy a new empty event of the same type.
			if (v is UnityEventBase) return Activator.CreateInstance(v.GetType());
			Type t = v.GetType();
			if (v is Array a && a.Rank == 1) {
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
				return r;
			}
			if (Serialized.IsList(t)) {
				IList src = (IList)v, r = (IList)Activator.CreateInstance(t);
				foreach (object e in src) r.Add(Copy(e, map));
				return r;
			}
			if (Serialized.IsSerializableClass(t)) {
				object r = Serialized.New(t);
				foreach (FieldInfo f in Serialized.Fields(t)) f.SetValue(r, Copy(f.GetValue(v), map));
				return r;
			}
			return v;
		}
	}

	// Reads and writes serialized fields as JSON (Resources assets and JsonUtility).
	internal static class JsonFields {
		internal static void Read(JsonElement json, object target) {
			foreach (FieldInfo f in Serialized.Fields(target.GetType())) {
				if (json.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Value(v, f.FieldType));
			}
		}

		private static object Value(JsonElement v, Type t) {
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetInt32() != 0 : v.GetBoolean();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), t);
			if (t.IsPrimitive) return v.TryGetInt64(out long l) ? Convert.ChangeType(l, t) : Convert.ChangeType(v.GetDouble(), t);
			if (t.IsArray) {
				Type et = t.GetElementType();
				Array a = Array.CreateInstance(et, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray()) a.SetValue(Value(e, et), i++);
				return a;
			}
			if (Serialized.IsList(t)) {
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement e in v.EnumerateArray()) list.Add(Value(e, t.GetGenericArguments()[0]));
				return list;
			}
			if (v.ValueKind == JsonValueKind.Object && (Serialized.IsSerializableClass(t) || (t.IsValueType && !t.IsPrimitive))) {
				object o = Serialized.New(t);
				Read(v, o);
				return o;
			}
			return null;
		}

		internal static void Write(Utf8JsonWriter w, object value) {
			if (value == null) { w.WriteNullValue(); return; }
			Type t = value.GetType();
			if (value is string s) w.WriteStringValue(s);
			else if (value is bool b) w.WriteBooleanValue(b);
			else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(value));
			else if (value is float || value is double || value is decimal) w.WriteNumberValue(Convert.ToDouble(value));
			else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value));
			else if (value is IList list) {
				w.WriteStartArray();
				foreach (object e in list) Write(w, e);
				w.WriteEndArray();
			} else {
				w.WriteStartObject();
				foreach (FieldInfo f in Serialized.Fields(t)) {
					w.WritePropertyName(f.Name);
					Write(w, f.GetValue(value));
				}
				w.WriteEndObject();
			}
		}
	}

	public static partial class JsonUtility {
		public static T FromJson<T>(string json) {
			if (string.IsNullOrEmpty(json)) return default(T);
			object o = Serialized.New(typeof(T));
			using (JsonDocument doc = JsonDocument.Parse(json)) JsonFields.Read(doc.RootElement, o);
			return (T)o;
		}

		public static string ToJson(object obj) {
			if (obj == null) return string.Empty;
			using (MemoryStream ms = new MemoryStream()) {
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms)) JsonFields.Write(w, obj);
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
		}
	}

	public static partial class Resources {
		// An asset is <base>/Resources/<path>.json: {"m_Script": "<full type name>", "<field>": <value>, ...}.
		public static Object Load(string path) {
			// Each call parses the file and builds a new ScriptableObject, then sends it Awake and
			// OnEnable. Two loads of one path therefore give two objects, unlike Unity, which
			// returns the same loaded asset.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file)) return null;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) {
				string typeName = doc.RootElement.GetProperty("m_Script").GetString();
				Type type = null;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
					type = a.GetType(typeName);
					if (type != null) break;
				}
				if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) {
					Debug.LogError("Resources.Load: unknown script type " + typeName + " in " + file);
					return null;
				}
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = Path.GetFileName(path);
				JsonFields.Read(doc.RootElement, so);
				SceneFill.Fill(so, null);
				Messages.Send(so, "Awake");
				Messages.Send(so, "OnEnable");
				return so;
			}
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(null); }
	}
}
