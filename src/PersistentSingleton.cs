using UnityEngine;

/// <summary>
/// A singleton that survives level loads; a second instance destroys itself.
/// </summary>
public class PersistentSingleton<T> : Singleton<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }
}
