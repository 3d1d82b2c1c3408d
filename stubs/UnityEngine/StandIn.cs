// Stand-in for the Unity engine: the host interface (StandIn) that drives frames, messages, input and resets.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class StandIn
	{
		internal const float Step = 1f / 30f;

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Component> Components = new List<Component>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<Repeat> Invokes = new List<Repeat>();
		internal static readonly List<Object> PendingDestroy = new List<Object>();
		internal static string PendingLevel;
		internal static int FrameCount;

		internal class Repeat
		{
			public MonoBehaviour Owner;
			public MethodInfo Method;
			public float Next, Rate;
		}

		public static bool HasQuit { get; internal set; }

		// Destroys every object without messages and returns the engine to its starting state.
		public static void Reset()
		{
			foreach (GameObject go in Objects)
			{
				go._destroyed = true;
				foreach (Component c in go._components) c._destroyed = true;
			}
			Objects.Clear();
			Components.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			PendingDestroy.Clear();
			PendingLevel = null;
			FrameCount = 0;
			Time._time = 0;
			Time._deltaTime = Step;
			Time.timeScale = 1;
			Input.Clear();
			HasQuit = false;
			Application._loadedLevelName = "";
			PlayerPrefs._values = null;
			Resources._assets.Clear();
		}

		// For tests: Resources.Load(path) returns this asset, such as a prefab built in code, before it looks at files.
		public static void AddAsset(string path, Object asset) { Resources._assets[path] = asset; }

		public static void Frame()
		{
			FrameCount++;
			Time._deltaTime = Step * Time.timeScale;
			Component[] all = Components.ToArray();
			foreach (Component c in all)
				if (c is MonoBehaviour b && !b._started && Runs(b)) { b._started = true; Send(b, "Start"); }
			foreach (Component c in all)
				if (c is MonoBehaviour b && b._started && Runs(b)) Send(b, "Update");
			foreach (Coroutine co in Coroutines.ToArray())
			{
				if (!co.Alive) { co._done = true; Coroutines.Remove(co); }
				else if (co.Ready && !co.Step()) Coroutines.Remove(co);
			}
			foreach (Repeat r in Invokes.ToArray())
			{
				if (r.Owner == null) { Invokes.Remove(r); continue; }
				while (Time.time >= r.Next && r.Owner != null)
				{
					Call(r.Owner, r.Method, null);
					if (r.Rate <= 0) { Invokes.Remove(r); break; }
					r.Next += r.Rate;
				}
			}
			foreach (Component c in all)
				if (c is Behaviour b && Runs(b)) b.Tick();
			foreach (Component c in all)
				if (c is MonoBehaviour b && b._started && Runs(b)) Send(b, "LateUpdate");
			while (PendingDestroy.Count > 0)
			{
				Object o = PendingDestroy[0];
				PendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			if (PendingLevel != null)
			{
				string level = PendingLevel;
				PendingLevel = null;
				foreach (GameObject go in Objects.ToArray())
					if (go.transform._parent == null && !go._keepOnLoad) DestroyNow(go);
				Application._loadedLevelName = level;
			}
			Time._time += Time._deltaTime;
			Input.EndFrame();
			Objects.RemoveAll(go => go._destroyed);
			Components.RemoveAll(c => c._destroyed);
		}

		// Runs frames until Application.Quit or the limit; returns the number run.
		public static int Run(int maxFrames)
		{
			int n = 0;
			while (n < maxFrames && !HasQuit) { Frame(); n++; }
			return n;
		}

		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SetTouches(params Touch[] touches) { Input._touches = touches ?? new Touch[0]; }
		public static void Seed(int seed) { Random.Source = new System.Random(seed); }

		public static void Pause(bool paused)
		{
			foreach (Component c in Components.ToArray())
				if (c._awoken && !c._destroyed) Send(c, "OnApplicationPause", paused);
		}

		internal static void Quit()
		{
			if (HasQuit) return;
			HasQuit = true;
			foreach (Component c in Components.ToArray())
				if (c._awoken && !c._destroyed) Send(c, "OnApplicationQuit");
		}

		static bool Runs(Behaviour b)
		{
			return !b._destroyed && b._enabled && b._go._inScene && b._go.activeInHierarchy;
		}

		internal static void DestroyNow(Object o)
		{
			// Destroying a Transform is skipped silently here; Unity refuses it too but logs an
			// error.
			if ((object)o == null || o._destroyed || o._dying || o is Transform) return;
			o._dying = true;
			if (o is GameObject go)
			{
				bool active = go._inScene && go.activeInHierarchy;
				foreach (Transform child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go._components.ToArray()) DestroyComponent(c, active);
				go.transform._destroyed = true;
				if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
			}
			else if (o is Component c) DestroyComponent(c, c._go._inScene && c._go.activeInHierarchy);
			o._destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is Transform) return;
			if (c is Behaviour b && b._enabled && c._awoken && active) Send(c, "OnDisable");
			if (c._awoken) Send(c, "OnDestroy");
			c._destroyed = true;
			c._go._components.Remove(c);
		}

		// Unity messages: looked up by name on the runtime type; the most-derived declaration runs.
		internal static void Send(Component c, string message, params object[] args)
		{
			if (!(c is MonoBehaviour)) return;
			Type[] types = args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
			MethodInfo m = FindMethod(c.GetType(), message, types);
			// The return value is dropped, so a Start declared as IEnumerator never runs its body
			// here; Unity runs such a Start as a coroutine.
			if (m != null) Call(c, m, args.Length == 0 ? null : args);
		}

		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, Type[] types)
		{
			if (_methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
			_methods[(type, name)] = found;
			return found;
		}

		// As in Unity, an exception in a message is logged and the frame goes on.
		static void Call(object target, MethodInfo m, object[] args)
		{
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
		}
	}
}
