using UnityEngine;

/// <summary>
/// MonoBehaviour singleton: Instance returns the live component, or creates a GameObject named
/// after T with it, kept across scene loads.
/// </summary>
public class MagicSingleton<T> : MonoBehaviour where T : MagicSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }

    protected virtual void OnEnable()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
    }
}
