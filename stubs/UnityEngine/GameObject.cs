// Stands in for UnityEngine.GameObject: names, active state, tags, layers, components, messages, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_Prefab;
		internal bool m_DontDestroy;
		internal int m_AutoDepth;
		public bool hostMade;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			hostMade = Host.s_Building;
			m_Prefab = Host.s_MakingPrefab;
			m_Transform = (Transform)AddComponentRaw(typeof(Transform));
			Host.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => m_Transform;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => !m_Destroyed && !m_Prefab && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			if (was && !value) Host.TurningOff(this);
			m_ActiveSelf = value;
			if (was != activeInHierarchy) Host.ActivationChanged(this, !was);
		}

		public Animation animation => GetComponent<Animation>();
		public Camera camera => GetComponent<Camera>();
		public Collider collider => GetComponent<Collider>();
		public Collider2D collider2D => GetComponent<Collider2D>();

		internal Component AddComponentRaw(Type type)
		{
			Host.s_Constructing = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Host.s_Constructing = null; }
			c.m_GameObject = this;
			m_Components.Add(c);
			Host.Track(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			if (type == typeof(Transform)) return m_Transform;
			Component c = AddComponentRaw(type);
			if (hostMade) Host.FillFields(c);
			Host.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string className) => AddComponent(Host.FindType(className));

		internal Component GetComponentRaw(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public Component GetComponent(Type type)
		{
			Component c = GetComponentRaw(type);
			// On a hostMade object with no live component of the type, this stub adds one and
			// returns it, so the result isn't null there; Unity's GetComponent returns null.
			if (c == null && hostMade && Host.CanAutoAdd(type)) c = AddComponent(type);
			return c;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

		internal void Collect(Type type, bool includeInactive, List<Component> list, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy && !(m_Prefab && m_ActiveSelf)) return;
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) { list.Add(c); if (firstOnly) return; }
			}
			foreach (Transform t in m_Transform.m_Children.ToArray())
			{
				t.gameObject.Collect(type, includeInactive, list, firstOnly);
				if (firstOnly && list.Count > 0) return;
			}
		}
		public Component GetComponentInChildren(Type type)
		{
			List<Component> list = new List<Component>();
			Collect(type, false, list, true);
			if (list.Count > 0) return list[0];
			// The same auto-add happens when nothing is found in the object or its active
			// children, where Unity returns null.
			return hostMade && Host.CanAutoAdd(type) ? AddComponent(type) : null;
		}
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			Collect(type, includeInactive, list, false);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public T GetComponentInParent<T>()
		{
			// The climb ignores whether each object is active, while Unity's GetComponentInParent
			// by default returns only components on active objects.
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				Component c = t.gameObject.GetComponentRaw(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}
		internal bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = Host.FindMessage(c.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
				Host.Call(c, m, args);
			}
			return any;
		}

		public static GameObject Find(string name) => Host.Find(name);
		/// <summary>
		/// A tag nobody uses gives null here even if it is not a defined tag; Unity throws for an
		/// undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Host.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
