using UnityEngine;

/// <summary>
/// A MonoBehaviour with one live instance, found in the scene or created on first use and kept
/// across scenes. Init runs once, from Awake.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    // AddComponent runs Awake at once, which calls Init.
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Does nothing itself: reaching it through Instance creates the singleton.
    /// </summary>
    public void Startup()
    {
    }

    protected virtual void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = (T)this;
            Init();
        }
        else
        {
            Destroy(this);
        }
    }

    protected virtual void Init()
    {
    }

    /// <summary>
    /// Destroys the singleton's object; the next Instance creates a new one.
    /// </summary>
    public virtual void Dispose()
    {
        if (_instance == this)
        {
            _instance = null;
        }
        Destroy(gameObject);
    }
}
