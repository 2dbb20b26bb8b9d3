/*
 * Two lazy singleton bases. CSingleton creates a plain T with new on first access. CSingletonMono
 * looks up an existing component of type T in the loaded scenes; its newInstance also creates a
 * GameObject named after T when none is found.
 */
using UnityEngine;
/*
 * Singleton 생성
 * GameManager : CSingletonMono<GameManager>
 * SoundManager : CSingleton<SoundManager>
 * ->
 * GameManager.Instance.Function()
 * SoundManager.Instance.Function()
 */
public class CSingleton<T> where T : new()
{
    /// <summary>
    /// Each closed generic type, such as CSingleton&lt;SoundManager&gt;, has its own static field,
    /// so every T gets its own instance.
    /// </summary>
    static T instance = default(T);
    protected CSingleton() { }
    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = new T();

            return instance;
        }
    }
}

public class CSingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance = default(T);

    public static T Instance
    {
        get
        {
            // Unity's overloaded == treats a destroyed object as null, so after the component is
            // destroyed, the next access searches again.
            if (instance == null)
            {
                // Instance only searches and returns null when no such component exists;
                // newInstance is the variant that creates one.
                instance = (T)FindObjectOfType(typeof(T));
            }
            return instance;
        }
    }

    public static T newInstance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null)
                {
                    GameObject singleton = new GameObject(typeof(T).Name);
                    instance = (T)singleton.AddComponent(typeof(T));
                }
            }
            return instance;
        }
    }
}
