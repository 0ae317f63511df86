using UnityEngine;

/// <summary>
/// Base of the game's managers: one instance per type.
/// Instance returns the object already in the scene (FindObjectOfType); if there is none, it makes
/// a new object named after T, keeps it across scene loads and adds T to it.
/// Init runs once per instance, from Awake or from the first Instance access, whichever comes first.
/// </summary>
public class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    bool _isInit;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so a scene change finds the new one.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    // AddComponent runs Awake, which sets _instance and calls Init.
                    _instance = go.AddComponent<T>();
                }
            }

            UnitySingleton<T> singleton = _instance as UnitySingleton<T>;
            if (singleton != null)
            {
                singleton.CallInit();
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

        CallInit();
    }

    void CallInit()
    {
        if (_isInit)
        {
            return;
        }

        // The flag is set first so an Init that reads Instance does not run Init again.
        _isInit = true;
        Init();
    }

    /// <summary>
    /// One-time setup of the manager; the subclasses override it.
    /// </summary>
    protected virtual void Init()
    {
    }
}
