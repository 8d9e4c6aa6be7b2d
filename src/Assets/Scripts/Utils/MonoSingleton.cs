using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    // Looked up in the scene while unset, so a caller whose Awake runs first still finds it.
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        _instance = (T)this;
        InternalInit();
    }

    protected virtual void OnDestroy()
    {
        InternalOnDestroy();
        if (ReferenceEquals(_instance, this))
        {
            _instance = null;
        }
    }

    protected abstract void InternalInit();

    protected abstract void InternalOnDestroy();
}
