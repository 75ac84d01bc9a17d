/*
 * Generic base for single-instance components. Instance finds an existing object or creates one on
 * a new GameObject. Awake registers the first instance and calls Init, and later duplicates are
 * destroyed.
 */
using UnityEngine;

[XLua.Hotfix]
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(T)) as T;

                if (instance == null)
                {
                    // AddComponent runs Awake at once, so the new object registers itself and runs
                    // Init before this assignment.
                    instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                }
            }

            return instance;
        }
    }

    public static bool IsInit
    {
        get
        {
            return (instance != null);
        }
    }

    public abstract void Init();

    public virtual void Awake()
    {

        if (instance == null)
        {
            instance = this as T;

            this.Init();
        }
        else
        {
            // The whole GameObject of a duplicate is destroyed, not just this component.
            Destroy(gameObject);
        }

    }
    public virtual void OnApplicationQuit()
    {
        instance = null;
    }

    protected virtual void OnDestroy()
    {
        // Only the registered instance clears the field, so destroying a duplicate leaves it set.
        if (instance == this)
        {
            Debug.Log("[SingletonMonoBehaviour] destory singleton. type=" + typeof(T));
            instance = null;
        }
    }
}
