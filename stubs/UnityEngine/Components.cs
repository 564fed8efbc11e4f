// Stands in for Unity's built-in components (animation, camera, renderers, particles, colliders, raycasts): they keep state and draw or play nothing
// (an animation sends its clips' events on game time).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 5 }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public class AnimationState
	{
		internal float m_StartedAt = -1f, m_Sampled;
		internal bool m_Playing;
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public float length => clip != null ? clip.length : 1f;
		public float speed { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float time { get => m_Playing ? Time.time - m_StartedAt : 0f; set => m_StartedAt = Time.time - value; }
		internal bool Running(WrapMode owner)
		{
			if (!m_Playing) return false;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : owner;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
			return (Time.time - m_StartedAt) * Math.Abs(speed == 0 ? 1f : speed) < length;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;
		// A prefab's default clip is set on import; a host-made model's is its idle clip.
		public AnimationClip clip
		{
			get => m_Clip ?? (gameObject != null && gameObject.hostMade ? this["Idle"].clip : null);
			set => m_Clip = value;
		}
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = m_States.Find(x => x.name == name);
				if (s == null)
				{
					AnimationClip c = new AnimationClip { name = name };
					if (m_Clip == null) m_Clip = c;
					s = new AnimationState { name = name, clip = c };
					m_States.Add(s);
				}
				return s;
			}
		}
		public int GetClipCount() => m_States.Count;
		public bool isPlaying => m_States.Exists(s => s.Running(wrapMode));
		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
		public bool Play(string name, PlayMode mode)
		{
			// A name with no clip gets a new one-second clip here, and Play returns true, where
			// Unity returns false for an unknown name. The mode is ignored, and every other state
			// stops, not only those on the same layer.
			AnimationState s = this[name];
			foreach (AnimationState o in m_States) if (o != s) { o.m_Playing = false; o.enabled = false; }
			// A clip that is already playing goes on where it is: Unity does not rewind it.
			if (!s.Running(wrapMode)) { s.m_StartedAt = Time.time; s.m_Sampled = -1f; }
			s.m_Playing = true;
			s.enabled = true;
			if (s.clip.events.Length > 0 && !Host.s_Animations.Contains(this)) Host.s_Animations.Add(this);
			return true;
		}
		// Sent to the object as game time passes a clip's events (each loop again), as the player samples its animations after Update.
		internal void Sample()
		{
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.m_Playing) continue;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				bool loop = mode == WrapMode.Loop || mode == WrapMode.PingPong;
				float was = s.m_Sampled, now = (Time.time - s.m_StartedAt) * Math.Abs(s.speed == 0 ? 1f : s.speed);
				s.m_Sampled = now = loop ? now : Math.Min(now, s.length);
				for (float from = loop ? (float)Math.Floor(Math.Max(was, 0f) / s.length) * s.length : 0f; from <= now; from += s.length)
				{
					foreach (AnimationEvent e in s.clip.events)
						if (from + e.time > was && from + e.time <= now && s.m_Playing) gameObject.SendMessage(e.functionName);
					if (!loop) break;
				}
			}
		}
		/// <summary>
		/// Nothing is blended: the clip plays at once and the fade length and mode are ignored,
		/// where Unity fades over fadeLength.
		/// </summary>
		public void CrossFade(string name) => Play(name);
		public void CrossFade(string name, float fadeLength) => Play(name);
		public void CrossFade(string name, float fadeLength, PlayMode mode) => Play(name);
		public AnimationState CrossFadeQueued(string name) => CrossFadeQueued(name, 0.3f, QueueMode.CompleteOthers);
		public AnimationState CrossFadeQueued(string name, float fadeLength) => CrossFadeQueued(name, fadeLength, QueueMode.CompleteOthers);
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue)
		{
			float wait = 0f;
			if (queue == QueueMode.CompleteOthers)
				foreach (AnimationState o in m_States)
					if (o.Running(wrapMode)) wait = Math.Max(wait, o.length - (Time.time - o.m_StartedAt));
			Play(name);
			AnimationState s = this[name];
			s.m_StartedAt = Time.time + wait;
			return s;
		}
		public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 1f;
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public float aspect => (float)Screen.width / Screen.height;
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.SceneObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}
		float HalfHeight(float dist) => orthographic ? orthographicSize : dist * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z);
			if (h == 0) return new Vector3(0.5f, 0.5f, l.z);
			return new Vector3(0.5f + l.x / (h * aspect) * 0.5f, 0.5f + l.y / h * 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, 0.3f));
			Vector3 dir = orthographic ? transform.forward : near - transform.position;
			return new Ray(near, dir);
		}
		public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
	}

	public class Renderer : Component
	{
		internal Material m_Material;
		public bool enabled { get; set; } = true;
		public Material material { get => m_Material ??= new Material(Shader.Find("Diffuse")); set => m_Material = value; }
		public Material[] sharedMaterials => new[] { material };
		/// <summary>
		/// These bounds have zero size at the object's position, where Unity's enclose the rendered
		/// mesh.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
	}

	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public int particleCount { get; private set; }
		public void ClearParticles() => particleCount = 0;
	}


	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Zero size at the object's position, where Unity's bounds enclose the collider's shape.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
	}
	public class Collider2D : Behaviour
	{
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 center { get; set; }
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider?.transform;
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Collider2D collider { get; set; }
		public Transform transform => collider?.transform;
		public static implicit operator bool(RaycastHit2D h) => h.collider != null;
	}

	public static class Physics
	{
		/// <summary>
		/// Every raycast misses in this stub, with a default hit, whatever colliders the scene
		/// holds; Unity tests them.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, float maxDistance) => false;
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) => false;
	}

	public static class Physics2D
	{
		/// <summary>
		/// Always gives an empty hit, which converts to false, where Unity tests the scene's 2D
		/// colliders.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default(RaycastHit2D);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => default(RaycastHit2D);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default(RaycastHit2D);
	}
}
