using UnityEngine;

/// <summary>
/// One component of type T for the whole run: the first Instance read finds the one in the
/// scene or creates it on a new object that survives scene loads. Init runs once, from Awake.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
                if (s_instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<T>();
                }
            }
            return s_instance;
        }
    }

    protected virtual void Awake()
    {
        if (s_instance == null)
            s_instance = (T)this;
        if (s_instance == this)
            Init();
    }

    protected virtual void Init()
    {
    }

    public virtual void OnDestroy()
    {
        if (s_instance == this)
            s_instance = null;
    }
}

/// <summary>One plain object of type T for the whole run, made on first use; Dispose forgets it.</summary>
public abstract class Singleton<T> where T : Singleton<T>, new()
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
                s_instance = new T();
            return s_instance;
        }
    }

    public virtual void Dispose()
    {
        if (s_instance == this)
            s_instance = null;
    }
}
