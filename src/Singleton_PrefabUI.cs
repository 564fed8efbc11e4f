/*
 * Resolves one shared window of type T on demand. The getter reuses an object already in the
 * scene, or else instantiates the prefab named after T (an empty object if none loads) under
 * UICamera. It then runs Init once and hides the window. Awake and OnDestroy keep the static slot
 * matched to live objects: a second copy destroys itself, and a destroyed instance empties the
 * slot so the next access searches or rebuilds.
 */
using UnityEngine;

// 프리팹(Resources/Prefabs/UI/<클래스 이름>)으로 한 번 만들어 UI 루트(UICamera) 아래에 두고 돌려주는 싱글톤 UI.
public class Singleton_PrefabUI<T> : Window where T : Window
{
	private const string PREFAB_PATH = "Prefabs/UI/";

	protected static T s_Instance;
	/// <summary>
	/// Whether Init has run for the current s_Instance; it is cleared whenever the slot is
	/// refilled, so each new instance gets Init once.
	/// </summary>
	private static bool s_bInit;

	public static T instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_bInit = false;
				s_Instance = FindObjectOfType(typeof(T)) as T;
			}

			if (s_Instance == null)
			{
				Object prefab = Resources.Load(PREFAB_PATH + typeof(T).Name);
				GameObject obj = (prefab != null) ? (Instantiate(prefab) as GameObject) : new GameObject();
				obj.name = typeof(T).Name;

				GameObject uiRoot = GameObject.Find("UICamera");
				if (uiRoot != null)
				{
					obj.transform.parent = uiRoot.transform;
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localScale = Vector3.one;
				}

				s_Instance = obj.GetComponent<T>();
				if (s_Instance == null)
				{
					// A prefab without a T component, or the empty fallback object, gets one added
					// so the getter still returns a T.
					s_Instance = obj.AddComponent<T>();
				}
			}

			// An instance registered by Awake arrives here with the flag false, so it is also
			// initialised and hidden on first access.
			if (!s_bInit)
			{
				s_bInit = true;
				s_Instance.Init();
				s_Instance.gameObject.SetActive(false);
			}

			return s_Instance;
		}
	}

	public static T Instance
	{
		get { return instance; }
	}

	protected override void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = this as T;
			s_bInit = false;
		}
		else if (s_Instance != this)
		{
			Destroy(gameObject);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (s_Instance == this)
		{
			s_Instance = null;
			s_bInit = false;
		}
	}
}
