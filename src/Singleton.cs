using UnityEngine;

/// <summary>
/// One instance of T per scene: the instance is the first one awoken, found in the scene, or made
/// on first use (not while the engine is tearing the scene down).
/// Singleton&lt;T&gt; and PersistentSingleton&lt;T&gt; share the one instance of T.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null && !EngineLoop.Resetting)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
