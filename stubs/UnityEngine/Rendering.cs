// Stand-in for the Unity engine: animation, cameras, GUI elements, meshes, textures, audio, particles and physics.
// They keep what is set on them and draw or play nothing; animation clocks and ray tests are real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2 }

	public class AnimationClip : Object { }

	public class AnimationState
	{
		internal string _name;
		internal bool _playing;

		public float length { get; internal set; } = 1f;
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; } = WrapMode.Once;

		public void AddMixingTransform(Transform mix) { }
		public void RemoveMixingTransform(Transform mix) { }
	}

	// Clips unknown to the component get a state of 1 s that plays once.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

		public AnimationClip clip { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				// Unity returns null for a name with no clip, but here any name makes a new state,
				// so callers never get null.
				if (!_states.TryGetValue(name, out AnimationState s)) _states[name] = s = new AnimationState { _name = name };
				return s;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in _states.Values) if (s._playing) return true;
				return false;
			}
		}

		public bool IsPlaying(string name) { return _states.TryGetValue(name, out AnimationState s) && s._playing; }

		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			foreach (AnimationState s in _states.Values)
				if (s != target && s._playing) { s._playing = false; s.time = 0; }
			if (!target._playing) { target._playing = true; target.time = 0; }
			return true;
		}

		/// <summary>
		/// The fade length is ignored: the clip starts at once and every other playing state stops
		/// and rewinds. Unity blends over fadeLength seconds instead.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Blend(string animation, float targetWeight, float fadeLength) { }
		public void Rewind(string name) { this[name].time = 0; }

		public void Stop()
		{
			foreach (AnimationState s in _states.Values) { s._playing = false; s.time = 0; }
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			s._playing = false;
			s.time = 0;
		}

		internal override void Tick()
		{
			foreach (AnimationState s in _states.Values)
			{
				if (!s._playing) continue;
				s.time += Time.deltaTime * s.speed;
				// A state that plays once stops with its time held at length, whereas Unity's Once
				// mode resets time to the start of the clip.
				if (s.wrapMode == WrapMode.Once && s.time >= s.length) { s.time = s.length; s._playing = false; }
			}
		}

		internal override void AfterClone()
		{
			var states = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> kv in _states)
				states[kv.Key] = new AnimationState { _name = kv.Key, _playing = kv.Value._playing, length = kv.Value.length, time = kv.Value.time, speed = kv.Value.speed, wrapMode = kv.Value.wrapMode };
			_states = states;
		}
	}

	public class Camera : Behaviour
	{
		Rect? _pixelRect;

		// The first enabled camera created on an active object.
		public static Camera main
		{
			get
			{
				foreach (Component c in StandIn.Components)
					if (c is Camera cam && !c._destroyed && cam._enabled && c.gameObject.activeInHierarchy) return cam;
				return null;
			}
		}

		public Rect pixelRect
		{
			get { return _pixelRect ?? new Rect(0, 0, Screen.width, Screen.height); }
			set { _pixelRect = value; }
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		// A perspective camera with a 60 degree vertical field of view.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect r = pixelRect;
			float tan = (float)Math.Tan(Math.PI / 6);
			float nx = ((position.x - r.x) / r.width * 2 - 1) * tan * r.width / r.height;
			float ny = ((position.y - r.y) / r.height * 2 - 1) * tan;
			return new Ray(transform.position, transform.rotation * new Vector3(nx, ny, 1));
		}
	}

	public class GUIElement : Behaviour
	{
		internal virtual Rect Inset { get { return new Rect(); } }

		public Rect GetScreenRect() { return GetScreenRect(null); }

		// pixelInset placed at transform.position in viewport units of the camera (or the screen).
		public Rect GetScreenRect(Camera camera)
		{
			Rect view = camera != null ? camera.pixelRect : new Rect(0, 0, Screen.width, Screen.height);
			Rect inset = Inset;
			Vector3 p = transform.position;
			return new Rect(view.x + p.x * view.width + inset.x, view.y + p.y * view.height + inset.y, inset.width, inset.height);
		}
	}

	public class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public Material material { get; set; }
		public Color color { get; set; }
		public Vector2 pixelOffset { get; set; }

		/// <summary>
		/// The rect has zero width and height here, whereas Unity's GUIText rect covers the drawn
		/// text.
		/// </summary>
		internal override Rect Inset { get { return new Rect(pixelOffset.x, pixelOffset.y, 0, 0); } }
	}

	public class GUITexture : GUIElement
	{
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }

		internal override Rect Inset { get { return pixelInset; } }
	}

	public class Shader : Object { }

	public class Font : Object
	{
		public Material material { get; set; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
			renderQueue = source.renderQueue;
		}

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = new Vector2(1, 1);
		// A shader's own queue; 2000 is the one opaque geometry draws in.
		public int renderQueue { get; set; } = 2000;

		/// <summary>
		/// Only _MainTex is stored and any other property name is ignored, unlike Unity, which sets
		/// the texture slot of that name.
		/// </summary>
		public void SetTexture(string propertyName, Texture texture) { if (propertyName == "_MainTex") mainTexture = texture; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		readonly Color[] _pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			_pixels = new Color[width * height];
		}

		public TextureFormat format { get; }

		public Color GetPixel(int x, int y) { return _pixels[Index(x, y)]; }
		public Color[] GetPixels() { return (Color[])_pixels.Clone(); }
		public void SetPixel(int x, int y, Color color) { _pixels[Index(x, y)] = color; }
		public void Apply() { }

		// Coordinates clamp to the edge, as with Unity's default wrap.
		int Index(int x, int y) { return Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1); }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}

		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Returns the shared mesh itself, unlike Unity, which hands back a copy on first access so
		/// that edits leave sharedMesh alone.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public Material sharedMaterial { get; set; }
		/// <summary>
		/// This is the same object as sharedMaterial here, so edits reach every user of it. Unity
		/// gives the renderer its own copy on first access.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class MeshCollider : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
	}

	public class Projector : Behaviour
	{
		public Material material { get; set; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop, even with no clip or after a clip would have ended,
		/// unlike Unity.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
	}

	// Nothing is emitted, so a system is never alive and self-destroying effects finish.
	public class ParticleSystem : Component
	{
		public bool IsAlive(bool withChildren) { return false; }
	}

	public enum FogMode { Linear = 1 }

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	// Ray tests against the triangles of every active MeshCollider on the layers in the mask.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = distance;
			bool hit = false;
			foreach (Component c in StandIn.Components)
			{
				if (!(c is MeshCollider mc) || c._destroyed || mc.sharedMesh == null || !c.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3[] v = mc.sharedMesh.vertices;
				int[] t = mc.sharedMesh.triangles;
				Vector3 pos = c.transform.position;
				Quaternion rot = c.transform.rotation;
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					float d = Intersect(origin, dir, pos + rot * v[t[i]], pos + rot * v[t[i + 1]], pos + rot * v[t[i + 2]]);
					if (d >= 0 && d <= best) { best = d; hit = true; }
				}
			}
			if (hit) hitInfo.point = origin + dir * best;
			return hit;
		}

		// Treated as a ray along the sphere's centre.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(origin, direction, out hitInfo, distance, layerMask);
		}

		// Moller-Trumbore, both faces; the distance along the ray or -1. Edges count (within rounding),
		// so a ray down the edge two triangles share hits them.
		static float Intersect(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c)
		{
			const float edge = 1e-5f;
			Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1e-8f) return -1;
			float inv = 1f / det;
			Vector3 s = o - a;
			float u = Vector3.Dot(s, p) * inv;
			if (u < -edge || u > 1 + edge) return -1;
			Vector3 q = Vector3.Cross(s, e1);
			float v = Vector3.Dot(d, q) * inv;
			if (v < -edge || u + v > 1 + edge) return -1;
			return Vector3.Dot(e2, q) * inv;
		}
	}
}
