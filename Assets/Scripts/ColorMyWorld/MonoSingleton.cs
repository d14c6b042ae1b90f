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

    private UserMethodDispatcher mUserMethodDispatcher;

    /// <summary>The commands this singleton answers.</summary>
    public UserMethodDispatcher UserMethodDispatcher
    {
        get { return mUserMethodDispatcher ?? (mUserMethodDispatcher = new UserMethodDispatcher()); }
    }

    /// <summary>
    /// Starts the hidden gesture (a RuntimeDebug command): five taps in the screen's top-left corner
    /// dispatch ColorMyWorld.Command.Init to this singleton's listeners.
    /// </summary>
    public void GetKing()
    {
        var topLeft = TORVILOR.RuntimeDebug.CommandPosEnum.TopLeft;
        TORVILOR.RuntimeDebug.CreateRuntimeCommand(typeof(T).Name, new[] { topLeft, topLeft, topLeft, topLeft, topLeft },
            isEnabled => UserMethodDispatcher.Dispatch(ColorMyWorld.Command.Init, isEnabled));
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

/// <summary>Listeners by command; Dispatch calls each listener of a command with its value.</summary>
public class UserMethodDispatcher
{
    private readonly System.Collections.Generic.Dictionary<ColorMyWorld.Command, System.Action<object>> mListeners =
        new System.Collections.Generic.Dictionary<ColorMyWorld.Command, System.Action<object>>();

    public void AddListener(ColorMyWorld.Command command, System.Action<object> listener)
    {
        System.Action<object> existing;
        mListeners.TryGetValue(command, out existing);
        mListeners[command] = existing + listener;
    }

    public void Dispatch(ColorMyWorld.Command command, object value)
    {
        System.Action<object> listener;
        if (mListeners.TryGetValue(command, out listener))
            listener(value);
    }
}

namespace ColorMyWorld
{
    /// <summary>The debug commands.</summary>
    public enum Command
    {
        /// <summary>Opens the debug command page.</summary>
        Init
    }
}
