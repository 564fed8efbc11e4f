/*
 * Keeps one shared component per type T: the accessor uses the cached or scene-found instance, or
 * else creates a GameObject named after T and calls Init on it. Awake registers the first instance
 * and drops later ones, and OnDestroy clears the cache.
 */
using UnityEngine;

public abstract class SingletonInterface : MonoBehaviour
{
    public abstract void Init();
}

public class Singleton<T> : SingletonInterface where T : SingletonInterface
{
    protected static T s_Instance;

    public static T instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(T)) as T;
            }

            if (s_Instance == null)
            {
                GameObject obj	 = new GameObject(typeof(T).Name);
                s_Instance		 = obj.AddComponent(typeof(T)) as T;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }

    public static T Instance { get { return instance; } }

    public override void Init() { }

    public virtual void OnDestroy()
    {
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = gameObject.GetComponent<T>();			
        }
        else if (s_Instance != this)
        {
            // Removes only this duplicate component; its GameObject stays.
            Destroy(this);			
        }
    }
}
