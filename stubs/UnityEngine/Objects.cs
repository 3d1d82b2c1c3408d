// Stand-in for the Unity engine: the object model (Object, GameObject, components, Transform) and coroutine types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool _destroyed, _dying;

		public string name
		{
			get { return this is Component c && c._go != null ? c._go.name : _name; }
			set { if (this is Component c && c._go != null) c._go.name = value; else _name = value; }
		}

		// A destroyed object compares equal to null.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x._destroyed, yNull = (object)y == null || y._destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		/// <summary>
		/// Unity's Equals treats a destroyed object as equal to null, as the == above does; here
		/// Equals is plain reference equality, so a destroyed object is not Equals(null).
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { if ((object)obj != null) StandIn.PendingDestroy.Add(obj); }
		public static void DestroyImmediate(Object obj) { StandIn.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go._keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// Unity copies an asset's serialized data; this memberwise copy is shallow, so
				// arrays and other reference fields stay shared with the original.
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (Object o in map.Values) Remap(o, map);
			clone.transform._localPosition = position ?? source.transform.position;
			clone.transform._localRotation = rotation ?? source.transform.rotation;
			clone.Register();
			clone.Activate();
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false);
			go._activeSelf = src._activeSelf;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform._localPosition = src.transform._localPosition;
			go.transform._localRotation = src.transform._localRotation;
			if (parent != null) go.transform.Link(parent);
			foreach (Component c in src._components)
			{
				if (c is Transform) continue;
				var copy = (Component)c.MemberwiseClone();
				copy._go = go;
				copy._awoken = copy._started = copy._destroyed = copy._dying = false;
				copy.AfterClone();
				go._components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform._children.ToArray()) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		// Points the clone's references to objects inside the cloned hierarchy at their copies.
		static void Remap(Object o, Dictionary<Object, Object> map)
		{
			// Unity remaps references in the serialized fields of every component, lists included;
			// here only MonoBehaviour fields holding one Object or an Object array are redirected,
			// so a List field still points into the source hierarchy.
			if (!(o is MonoBehaviour)) return;
			for (Type t = o.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(o);
					if (v is Object r && map.TryGetValue(r, out Object n)) f.SetValue(o, n);
					else if (v is Object[] arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						var copy = (Object[])arr.Clone();
						for (int i = 0; i < copy.Length; i++)
							if ((object)copy[i] != null && map.TryGetValue(copy[i], out Object e)) copy[i] = e;
						f.SetValue(o, copy);
					}
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _keepOnLoad, _inScene;
		readonly Transform _transform;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			_transform = new Transform();
			_transform._go = this;
			_transform._awoken = true;
			_components.Add(_transform);
			if (inScene) Register();
		}

		public Transform transform { get { return _transform; } }
		public int layer { get; set; }
		public bool activeSelf { get { return _activeSelf; } }

		internal bool activeInHierarchy
		{
			get { return _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool parentActive = _transform._parent == null || _transform._parent.gameObject.activeInHierarchy;
			if (!value && parentActive && _inScene) Deactivate(this);
			_activeSelf = value;
			if (value && parentActive) Activate();
		}

		// Awake (first time) and OnEnable for this active hierarchy.
		internal void Activate()
		{
			if (!_inScene || !_activeSelf) return;
			foreach (Component c in _components.ToArray())
			{
				if (c._destroyed) continue;
				if (!c._awoken) { c._awoken = true; StandIn.Send(c, "Awake"); }
				if (c is Behaviour b && b._enabled && !c._destroyed) StandIn.Send(c, "OnEnable");
			}
			foreach (Transform child in _transform._children.ToArray()) child.gameObject.Activate();
		}

		static void Deactivate(GameObject go)
		{
			if (!go._activeSelf) return;
			foreach (Component c in go._components.ToArray())
				if (c is Behaviour b && b._enabled && c._awoken && !c._destroyed) StandIn.Send(c, "OnDisable");
			foreach (Transform child in go._transform._children.ToArray()) Deactivate(child.gameObject);
		}

		internal void Register()
		{
			_inScene = true;
			StandIn.Objects.Add(this);
			StandIn.Components.AddRange(_components);
			foreach (Transform child in _transform._children) child.gameObject.Register();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// A RequireComponent attribute on the type is ignored here, whereas Unity adds the
		/// required component first.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c._go = this;
			_components.Add(c);
			if (_inScene)
			{
				StandIn.Components.Add(c);
				if (activeInHierarchy)
				{
					c._awoken = true;
					StandIn.Send(c, "Awake");
					if (c is Behaviour b && b._enabled && !c._destroyed) StandIn.Send(c, "OnEnable");
				}
			}
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
				for (Type t = c.GetType(); t != null && !c._destroyed; t = t.BaseType)
					if (t.Name == type) return c;
			return null;
		}

		// This object and its active children, depth first.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found) where T : Component
		{
			foreach (Component c in go._components)
				if (c is T t && !c._destroyed) found.Add(t);
			foreach (Transform child in go._transform._children)
				if (child.gameObject._activeSelf) Collect(child.gameObject, found);
		}
	}

	public class Component : Object
	{
		internal GameObject _go;
		internal bool _awoken, _started;

		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go.transform; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>() where T : Component { return _go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _go.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() where T : Component { return _go.GetComponentsInChildren<T>(); }

		// Called on a fresh copy made by Instantiate, to copy state that must not be shared.
		internal virtual void AfterClone() { }
		// Called each frame on active, enabled components after Update.
		internal virtual void Tick() { }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_awoken && !_destroyed && _go._inScene && _go.activeInHierarchy) StandIn.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine);
			if (co.Step()) StandIn.Coroutines.Add(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = StandIn.FindMethod(GetType(), methodName, Type.EmptyTypes);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			StandIn.Invokes.Add(new StandIn.Repeat { Owner = this, Method = StandIn.FindMethod(GetType(), methodName, Type.EmptyTypes), Next = Time.time + time, Rate = repeatRate });
		}
	}

	public enum Space { World, Self }

	public class Transform : Component
	{
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Transform _parent;
		internal List<Transform> _children = new List<Transform>();

		internal Transform() { }

		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (_parent != null) _parent._children.Remove(this);
				_parent = null;
				if (value != null) Link(value);
				position = p;
				rotation = r;
			}
		}

		internal void Link(Transform parent)
		{
			_parent = parent;
			parent._children.Add(this);
		}

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }

		/// <summary>
		/// This Transform has no scale, so position and the parent setter use only the parent's
		/// position and rotation, unlike Unity, which also applies the lossy scale.
		/// </summary>
		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.position + _parent.rotation * _localPosition; }
			set { _localPosition = _parent == null ? value : _parent.rotation.Inverse() * (value - _parent.position); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : Quaternion.Mul(_parent.rotation, _localRotation); }
			set { _localRotation = _parent == null ? value : Quaternion.Mul(_parent.rotation.Inverse(), value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position = position + (relativeTo == Space.World ? translation : rotation * translation);
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
			if (relativeTo == Space.Self) _localRotation = Quaternion.Mul(_localRotation, q);
			else rotation = Quaternion.Mul(q, rotation);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent) { }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction { }

	// The stand-in has no downloads: the request is complete at once.
	public class WWW
	{
		internal readonly string _url;
		WWW(string url) { _url = url; }
		/// <summary>
		/// The version argument is ignored here; Unity uses it to pick the cached copy.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour _owner;
		readonly IEnumerator _routine;
		float _resumeAt;
		Coroutine _waitFor;
		internal int _frame;
		internal bool _done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_routine = routine;
			_frame = StandIn.FrameCount;
		}

		internal bool Alive { get { return !_done && _owner != null && _owner.gameObject.activeInHierarchy; } }
		internal bool Ready { get { return _frame != StandIn.FrameCount && Time.time >= _resumeAt && (_waitFor == null || _waitFor._done); } }

		// Runs to the next yield; false once finished.
		internal bool Step()
		{
			_frame = StandIn.FrameCount;
			try
			{
				if (!_routine.MoveNext()) { _done = true; return false; }
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				_done = true;
				return false;
			}
			object y = _routine.Current;
			_waitFor = y as Coroutine;
			// Only a nested Coroutine or WaitForSeconds is waited on; any other yielded value, an
			// AsyncOperation included, resumes on the next frame, where Unity waits for the
			// operation to finish.
			_resumeAt = y is WaitForSeconds w ? Time.time + w._seconds : 0;
			return true;
		}
	}
}
