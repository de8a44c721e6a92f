// Stand-in for Unity's player loop: frames, Time, coroutines and message calls (engine replacement; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine {
	// The frame loop that the start and the tests drive: one RunFrame call runs one frame.
	public static partial class EngineLoop {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();

		public static int frameCount { get; private set; }

		internal static GameObject[] AllObjects() { return objects.ToArray(); }

		internal static void QueueDestroy(Object obj, float delay) {
			if (obj.destroyQueued) return;
			obj.destroyQueued = true;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		public static void RunFrame() {
			frameCount++;
			Time.BeginFrame();
			Input.BeginFrame();
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
				b.started = true;
				object r = Messages.Send(b, "Start");
				if (r is IEnumerator e && b.isActiveAndEnabled) b.StartCoroutine(e);
			}
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.destroyed && b.started && b.isActiveAndEnabled) Messages.Send(b, "Update");
			}
			foreach (Coroutine c in coroutines.ToArray()) c.Step();
			coroutines.RemoveAll(c => c.done);
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.destroyed && b.started && b.isActiveAndEnabled) Messages.Send(b, "LateUpdate");
			}
			foreach (AsyncOperation op in pendingOperations.ToArray()) {
				if (op.frame >= frameCount) continue;
				pendingOperations.Remove(op);
				op.Finish();
			}
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray()) {
				if (d.Value > Time.time) continue;
				destroyQueue.Remove(d);
				d.Key.DestroyNow();
			}
		}

		// Sends OnApplicationPause(bool) to every active behaviour, as the phone does on pause/resume.
		public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }

		// Sends OnApplicationFocus(bool) to every active behaviour.
		public static void ApplicationFocus(bool focused) { Broadcast("OnApplicationFocus", focused); }

		// Sends OnApplicationQuit to every active behaviour, as Unity does before it quits.
		public static void ApplicationQuit() { Broadcast("OnApplicationQuit", null); }

		private static void Broadcast(string message, object arg) {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.destroyed && b.isActiveAndEnabled) Messages.Send(b, message, arg);
			}
		}

		// Destroys every object and clears the loop, for tests that start the game again in one process.
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent == null) go.DestroyNow();
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			pendingOperations.Clear();
			Input.Clear();
		}
	}

	public static partial class Time {
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static float frameTime;

		public static float time { get { return frameTime; } }
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;


		internal static void BeginFrame() {
			float now = (float)clock.Elapsed.TotalSeconds;
			// deltaTime and time here ignore timeScale, while Unity scales both by it, so setting
			// timeScale changes nothing in this stub.
			deltaTime = Math.Min(now - frameTime, 1f / 3f); // capped as Unity's maximumDeltaTime
			frameTime = now;
		}
	}

	public partial class YieldInstruction { }

	public sealed partial class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed partial class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal bool done;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private Func<bool> waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			stack.Push(routine);
		}

		// Runs the routine until its next yield that waits (or its end).
		internal void Step() {
			while (!done) {
				if (waitUntil != null) {
					if (!waitUntil()) return;
					waitUntil = null;
				}
				IEnumerator top = stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					done = true;
					return;
				}
				if (done) return;
				if (!moved) {
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) {
					stack.Push(nested);
				} else if (y is WaitForSeconds w) {
					// The wait runs on unscaled time here, while in Unity a WaitForSeconds
					// stretches or shrinks with timeScale.
					float end = Time.time + w.seconds;
					waitUntil = () => Time.time >= end;
					return;
				} else if (y is Coroutine c) {
					waitUntil = () => c.done;
					return;
				} else if (y is AsyncOperation op) {
					waitUntil = () => op.isDone;
					return;
				} else {
					int frame = EngineLoop.frameCount + 1;
					waitUntil = () => EngineLoop.frameCount >= frame;
					return;
				}
			}
		}
	}

	public partial class AsyncOperation : YieldInstruction {
		private readonly Action finish;
		internal readonly int frame = EngineLoop.frameCount;
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		internal AsyncOperation(Action finish) {
			this.finish = finish;
			if (finish == null) {
				isDone = true;
				progress = 1f;
			}
		}

		internal void Finish() {
			if (isDone) return;
			if (finish != null) finish();
			progress = 1f;
			isDone = true;
		}
	}

	// Finds and calls the message methods (Awake, Start, Update, ...) by reflection, cached per type.
	internal static class Messages {
		private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		private static MethodInfo Find(Type type, string name, int parameters) {
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name + parameters);
			if (cache.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && !Serialized.IsEngine(t); t = t.BaseType) {
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name == name && mi.GetParameters().Length == parameters && !mi.IsGenericMethodDefinition) {
						m = mi;
						break;
					}
				}
				if (m != null) break;
			}
			cache[key] = m;
			return m;
		}

		internal static object Send(Object target, string name, object arg = null) {
			MethodInfo m = Find(target.GetType(), name, arg == null ? 0 : 1);
			if (m == null) return null;
			try {
				return m.Invoke(target, arg == null ? null : new object[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}
}
