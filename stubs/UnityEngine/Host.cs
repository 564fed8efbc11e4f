// Stands in for Unity's player loop: object registry, magic-method calls, coroutines, Destroy, scene loads, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class SceneEntry
	{
		public int index;
		public string name;
		public Action build;
	}

	public static class Host
	{
		internal static GameObject s_Constructing;
		internal static bool s_Building, s_MakingPrefab, s_SceneStarting;
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Animation> s_Animations = new List<Animation>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static SceneEntry s_PendingScene;
		internal static AsyncOperation s_PendingAsync;

		public static float FixedStep = 1f / 30f;
		public static readonly List<SceneEntry> Scenes = new List<SceneEntry>();
		public static string PrefsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static bool QuitRequested;
		public static int LoadedLevel = -1;
		public static string LoadedLevelName = "";
		public static bool IsLoadingLevel => s_PendingScene != null;

		public static void AddScene(string name, Action build) => Scenes.Add(new SceneEntry { index = Scenes.Count, name = name, build = build });
		static SceneEntry FindScene(object key)
		{
			SceneEntry e = key is int i ? Scenes.FirstOrDefault(s => s.index == i) : Scenes.FirstOrDefault(s => s.name == (string)key);
			if (e == null) Debug.LogError("Level '" + key + "' couldn't be loaded because it has not been added to the build settings.");
			return e;
		}
		internal static void RequestLoad(object key, AsyncOperation op)
		{
			SceneEntry e = FindScene(key);
			if (e == null) return;
			s_PendingScene = e;
			s_PendingAsync = op;
		}
		public static void LoadScene(int index) => LoadEntry(FindScene(index));
		public static void LoadScene(string name) => LoadEntry(FindScene(name));
		static void LoadEntry(SceneEntry e)
		{
			if (e == null) return;
			s_PendingScene = null;
			foreach (GameObject go in SceneObjects())
				if (go.transform.m_Parent == null && !go.m_DontDestroy && !go.m_Destroyed) DestroyNow(go);
			LoadedLevel = e.index;
			LoadedLevelName = e.name;
			s_Building = true;
			try { e.build?.Invoke(); }
			catch (Exception ex) { Debug.LogException(ex); }
			finally { s_Building = false; }
			foreach (GameObject go in SceneObjects())
				if (go.transform.m_Parent == null && go.activeInHierarchy) Activate(go);
			s_SceneStarting = true;
		}

		public static IEnumerable<GameObject> SceneObjects()
		{
			s_Objects.RemoveAll(g => g.m_Destroyed);
			return s_Objects.ToArray();
		}
		public static IEnumerable<GameObject> Roots() => SceneObjects().Where(g => g.transform.m_Parent == null);
		public static string PathOf(Transform t) => t.m_Parent == null ? t.gameObject.name : PathOf(t.m_Parent) + "/" + t.gameObject.name;

		public static GameObject Find(string path)
		{
			bool rootOnly = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			string rest = string.Join("/", parts.Skip(1));
			GameObject[] objs = SceneObjects().OrderBy(g => g.transform.m_Parent == null ? 0 : 1).ToArray();
			for (int pass = 0; pass < 2; pass++)
			{
				foreach (GameObject go in objs)
				{
					if (go.name != parts[0] || !go.activeInHierarchy || (rootOnly && go.transform.m_Parent != null)) continue;
					if (pass == 1 && !go.hostMade) continue;
					Transform t = rest.Length == 0 ? go.transform : go.transform.Lookup(rest, pass == 1);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}

		internal static void Register(GameObject go)
		{
			if (!go.m_Prefab) s_Objects.Add(go);
		}

		internal static Transform MakeChild(Transform parent, string name)
		{
			bool was = s_MakingPrefab;
			s_MakingPrefab = parent.gameObject.m_Prefab;
			GameObject go;
			try { go = new GameObject(name); }
			finally { s_MakingPrefab = was; }
			go.hostMade = true;
			go.layer = parent.gameObject.layer;
			go.m_AutoDepth = parent.gameObject.m_AutoDepth;
			go.transform.m_Parent = parent;
			parent.m_Children.Add(go.transform);
			return go.transform;
		}

		internal static GameObject MakePrefab(string name)
		{
			bool was = s_MakingPrefab;
			s_MakingPrefab = true;
			try { return new GameObject(name) { hostMade = true }; }
			finally { s_MakingPrefab = was; }
		}

		internal static bool CanAutoAdd(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
			&& t != typeof(Transform) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}

		static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
			&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

		static IEnumerable<FieldInfo> Fields(Type t, bool engineToo)
		{
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				if (!engineToo && t.Assembly == typeof(Host).Assembly) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
			}
		}

		// One of the game's own scripts (a screen, a unit), built on MonoBehaviour alone, not on an engine or UI part: a prefab's Inspector
		// cannot point at the scene's one, and the game hands it over itself (UIItemData.init, SetOwner).
		static bool GameScript(Type t) => t.Assembly.GetName().Name == "Assembly-CSharp" && (t.BaseType == typeof(MonoBehaviour) || GameScript(t.BaseType));

		// Whether the component's own Awake, OnEnable or Start sets the field (an IL stfld of it): the code wires that one itself.
		static bool SetOnStart(Type t, FieldInfo f)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (string name in new[] { "Awake", "OnEnable", "Start" })
				{
					byte[] il = t.Module == f.Module ? t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null)?.GetMethodBody()?.GetILAsByteArray() : null;
					for (int i = 0; il != null && i + 4 < il.Length; i++)
						if (il[i] == 0x7D && BitConverter.ToInt32(il, i + 1) == f.MetadataToken) return true;
				}
			return false;
		}

		/// <summary>
		/// Unity has no such step. For each public or SerializeField field that is still empty and
		/// is typed as a GameObject, a Transform or an auto-addable engine component, this finds or
		/// makes a child named after the field and stores it, where Unity leaves the field null. A
		/// made child gets its parent's m_AutoDepth plus one, and filling stops at depth 2: a
		/// component on a root (0) makes a child at 1, that child's components make one more level
		/// at 2, and components there fill nothing.
		/// </summary>
		internal static void FillFields(Component c)
		{
			GameObject go = c.gameObject;
			if (go.m_AutoDepth >= 2) return;
			foreach (FieldInfo f in Fields(c.GetType(), false))
			{
				Type ft = f.FieldType;
				if (!Serialized(f) || f.IsDefined(typeof(HideInInspector), true)) continue;
				if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
				if (ft != typeof(GameObject) && ft != typeof(Transform) && (!CanAutoAdd(ft) || GameScript(ft))) continue;
				if (f.GetValue(c) is Object cur && cur || SetOnStart(c.GetType(), f)) continue;
				Transform child = go.transform.Lookup(f.Name, false);
				if (child == null)
				{
					child = MakeChild(go.transform, f.Name);
					child.gameObject.m_AutoDepth = go.m_AutoDepth + 1;
				}
				object v = ft == typeof(GameObject) ? child.gameObject : ft == typeof(Transform) ? child : (object)child.gameObject.GetComponent(ft);
				f.SetValue(c, v);
			}
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.ShallowCopy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			bool building = s_Building, making = s_MakingPrefab;
			s_Building = false;
			s_MakingPrefab = false;
			GameObject root;
			try { root = CloneTree(src, null, map, pairs); }
			finally { s_Building = building; s_MakingPrefab = making; }
			root.name = src.name + "(Clone)";
			Transform rt = root.transform;
			rt.localPosition = position ?? src.transform.position;
			rt.localRotation = rotation ?? src.transform.rotation;
			foreach (var p in pairs)
			{
				foreach (FieldInfo f in Fields(p.Key.GetType(), true))
				{
					if (f.IsStatic || f.IsLiteral) continue;
					if (f.DeclaringType.Assembly != typeof(Host).Assembly && !Serialized(f)) continue;
					f.SetValue(p.Value, Remap(f.GetValue(p.Key), map));
				}
				if (p.Key is Behaviour b) ((Behaviour)p.Value).m_EnabledSelf = b.m_EnabledSelf;
				// Each cloned Renderer gets a fresh Material that copies only the shader, name,
				// color and main texture; Unity's Instantiate leaves the copy on the original's
				// shared material.
				if (p.Value is Renderer r && r.m_Material != null) r.m_Material = new Material(r.m_Material.shader) { name = r.m_Material.name, color = r.m_Material.color, mainTexture = r.m_Material.mainTexture };
			}
			if (root.activeInHierarchy && !s_Building) Activate(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.hostMade = src.hostMade;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_AutoDepth = src.m_AutoDepth;
			Transform t = go.transform, st = src.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.m_Components.ToArray())
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = go.AddComponentRaw(c.GetType());
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform ch in st.m_Children.ToArray())
				CloneTree(ch.gameObject, t, map, pairs);
			return go;
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return !ReferenceEquals(o, null) && map.TryGetValue(o, out Object m) ? m : o;
			if (v is AnimationState s) return s.Copy();
			if (v is Array a)
			{
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) n.Add(Remap(e, map));
				return n;
			}
			// Any other reference, such as an instance of a plain serializable class, comes back
			// as is, so the original and the clone share it; Unity's Instantiate gives the clone
			// its own copy of serialized nested objects.
			return v;
		}

		internal static void Track(Component c)
		{
			if (c is MonoBehaviour mb && !c.gameObject.m_Prefab) s_Behaviours.Add(mb);
		}

		internal static void ComponentAdded(Component c)
		{
			if (s_Building || !c.gameObject.activeInHierarchy) return;
			Awake(c);
			if (c.gameObject.activeInHierarchy && !c.m_Destroyed) Enable(c);
		}

		static void Awake(Component c)
		{
			if (c.m_Awoken || !(c is MonoBehaviour)) return;
			c.m_Awoken = true;
			CallMagic(c, "Awake");
		}
		static void Enable(Component c)
		{
			if (c is Behaviour b && b.enabled && !c.m_Enabled && c is MonoBehaviour)
			{
				c.m_Enabled = true;
				CallMagic(c, "OnEnable");
			}
		}
		static void Disable(Component c)
		{
			if (!c.m_Enabled) return;
			c.m_Enabled = false;
			CallMagic(c, "OnDisable");
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (s_Building || go.m_Prefab) return;
			if (active) Activate(go); else Deactivate(go);
		}
		static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (c.m_Destroyed) continue;
				Awake(c);
				if (go.activeInHierarchy && !c.m_Destroyed) Enable(c);
			}
			foreach (Transform t in go.transform.m_Children.ToArray())
				if (t.gameObject.m_ActiveSelf) Activate(t.gameObject);
		}
		// Scene content turned off in the scene's first frame has had its Start first (the game's script order).
		internal static void TurningOff(GameObject go)
		{
			if (!s_SceneStarting || !go.hostMade) return;
			s_SceneStarting = false;
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
				if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled) { b.m_Started = true; CallMagic(b, "Start"); }
			s_SceneStarting = true;
		}
		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				Disable(c);
				if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
			}
			foreach (Transform t in go.transform.m_Children.ToArray())
				if (t.gameObject.m_ActiveSelf) Deactivate(t.gameObject);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (s_Building || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) { Awake(b); Enable(b); }
			else Disable(b);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				Transform p = go.transform.m_Parent;
				if (p != null) p.m_Children.Remove(go.transform);
				go.transform.m_Parent = null;
				DestroyTree(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				if (c.gameObject.activeInHierarchy) Disable(c);
				KillComponent(c);
				c.gameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Transform t in go.transform.m_Children.ToArray()) DestroyTree(t.gameObject);
			foreach (Component c in go.m_Components.ToArray()) KillComponent(c);
			go.m_Destroyed = true;
		}
		static void KillComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, x => true);
				if (c.m_Awoken) CallMagic(c, "OnDestroy");
			}
			c.m_Destroyed = true;
		}

		internal static MethodInfo FindMessage(Type type, string name, object value)
		{
			string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo best = null;
			for (Type t = type; t != null && best == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.ContainsGenericParameters) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { best = m; break; }
					if (ps.Length == 0 && best == null) best = m;
				}
			}
			s_Methods[key] = best;
			return best;
		}
		static MethodInfo FindMagic(Type type, string name)
		{
			MethodInfo m = FindMessage(type, name, null);
			return m != null && m.GetParameters().Length == 0 ? m : null;
		}
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			catch (Exception ex) { Debug.LogException(ex); }
			return null;
		}
		static void CallMagic(Component c, string name)
		{
			MethodInfo m = FindMagic(c.GetType(), name);
			if (m == null) return;
			object r = Call(c, m, null);
			if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}
		static void Advance(Coroutine co)
		{
			co.m_Frame = Time.frameCount;
			co.m_Wait = null;
			bool more;
			try { more = co.m_Routine.MoveNext(); }
			catch (Exception ex) { Debug.LogException(ex); more = false; }
			if (co.m_Done) return;
			if (!more) { Finish(co); return; }
			object cur = co.m_Routine.Current;
			if (cur is IEnumerator e)
			{
				Coroutine child = co.m_Owner.gameObject.activeInHierarchy ? StartCoroutine(co.m_Owner, e, null) : null;
				if (child != null && !child.m_Done) { child.m_Waiter = co; co.m_Wait = child; }
			}
			else if (cur is Coroutine c)
			{
				if (!c.m_Done) { if (c.m_Waiter == null) c.m_Waiter = co; co.m_Wait = c; }
			}
			else
			{
				co.m_Wait = cur;
				if (cur is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
			}
		}
		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			s_Coroutines.Remove(co);
			Coroutine w = co.m_Waiter;
			if (w != null && !w.m_Done && w.m_Wait == co) Advance(w);
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (co.m_Owner == owner && which(co)) { co.m_Done = true; s_Coroutines.Remove(co); }
		}
		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.m_Wait;
			if (endOfFrame) return w is WaitForEndOfFrame;
			if (w is WaitForEndOfFrame || co.m_Frame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_ResumeAt;
			if (w is Coroutine c) return c.m_Done;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { co.m_Done = true; s_Coroutines.Remove(co); continue; }
				// A pending WWW blocks the frame for up to 35 seconds until it finishes, unlike
				// Unity, which never stalls a frame on a download and just resumes the coroutine
				// on a later frame.
				if (!endOfFrame && co.m_Wait is WWW www && !www.isDone) www.Wait(TimeSpan.FromSeconds(35));
				if (Ready(co, endOfFrame)) Advance(co);
			}
		}

		static void Each(MonoBehaviour[] list, string name, bool onlyStarted)
		{
			foreach (MonoBehaviour b in list)
				if (!b.m_Destroyed && (!onlyStarted || b.m_Started) && b.isActiveAndEnabled) CallMagic(b, name);
		}

		public static void Step()
		{
			Time.Advance(FixedStep);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			MonoBehaviour[] list = s_Behaviours.ToArray();
			foreach (MonoBehaviour b in list)
				if (!b.m_Destroyed && !b.m_Started && b.m_Awoken && b.isActiveAndEnabled) { b.m_Started = true; CallMagic(b, "Start"); }
			s_SceneStarting = false;
			// FixedUpdate runs exactly once per Step while timeScale is above zero, using the same
			// step as Update; Unity runs it zero or more times a frame according to accumulated
			// fixed time.
			if (Time.timeScale > 0f) Each(list, "FixedUpdate", true);
			Each(list, "Update", true);
			RunCoroutines(false);
			s_Animations.RemoveAll(a => a.m_Destroyed);
			foreach (Animation a in s_Animations.ToArray())
				if (a.isActiveAndEnabled) a.Sample();
			Each(list, "LateUpdate", true);
			RunCoroutines(true);
			foreach (var d in s_PendingDestroy.ToArray())
				if (d.Value <= Time.time) { s_PendingDestroy.Remove(d); DestroyNow(d.Key); }
			if (s_PendingScene != null)
			{
				AsyncOperation op = s_PendingAsync;
				if (op == null || op.allowSceneActivation)
				{
					s_PendingAsync = null;
					LoadEntry(s_PendingScene);
					if (op != null) { op.progress = 1f; op.isDone = true; }
				}
				else op.progress = 0.9f;
			}
		}

		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FixedStep - 1e-4));
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		internal static void Quit()
		{
			QuitRequested = true;
			Each(s_Behaviours.ToArray(), "OnApplicationQuit", false);
		}
	}

	public static class Time
	{
		static double s_Time, s_Real;
		public static float time => (float)s_Time;
		/// <summary>
		/// deltaTime is always FixedStep times timeScale, not the measured frame time that Unity
		/// reports.
		/// </summary>
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// This advances by the unscaled fixed step on each Step, not by the wall clock as in
		/// Unity, so a slow or fast frame doesn't change it.
		/// </summary>
		public static float realtimeSinceStartup => (float)s_Real;
		public static int frameCount { get; private set; }
		/// <summary>
		/// This reads FixedStep, which is 1/30 by default here, where Unity's default is 0.02, and
		/// it can't be set through Time as it can in Unity.
		/// </summary>
		public static float fixedDeltaTime => Host.FixedStep;
		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step * timeScale;
			unscaledDeltaTime = step;
			s_Time += (double)step * timeScale;
			s_Real += step;
		}
	}
}
