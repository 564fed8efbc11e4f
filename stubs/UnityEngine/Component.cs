// Stands in for Unity's Component, Behaviour and MonoBehaviour (component lookups, messages, coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken, m_Started, m_Enabled;

		public Component() { m_GameObject = Host.s_Constructing; }

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.m_Transform;
		public override string name { get => m_GameObject?.name; set { if (m_GameObject != null) m_GameObject.name = value; } }

		public Animation animation => m_GameObject.animation;
		public Camera camera => m_GameObject.camera;
		public Collider collider => m_GameObject.collider;
		public Collider2D collider2D => m_GameObject.collider2D;

		public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

		public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool m_EnabledSelf = true;
		public bool enabled
		{
			get => m_EnabledSelf;
			set
			{
				if (m_EnabledSelf == value) return;
				m_EnabledSelf = value;
				Host.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled => m_EnabledSelf && m_GameObject != null && m_GameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Host.FindMessage(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Host.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c.m_MethodName == methodName);
		public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, c => c.m_Routine == routine);
		public void StopCoroutine(Coroutine routine) => Host.StopCoroutines(this, c => c == routine);
		public void StopAllCoroutines() => Host.StopCoroutines(this, c => true);
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal Coroutine m_Waiter;
		internal object m_Wait;
		internal float m_ResumeAt;
		internal int m_Frame;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
