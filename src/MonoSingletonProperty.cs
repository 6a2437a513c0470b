/*
 * Gives lazy access to one component of type T: it looks in the scene first, then instantiates a
 * Resources prefab named after the type, and finally adds T to a new empty GameObject.
 */
using UnityEngine;
/// <summary>
/// 单例基类
/// </summary>
public class MonoSingletonProperty<T> where T : MonoBehaviour
{
    public static T Instance
    {
        get
        {
            if (_ins == null)
            {
                _ins = UnityEngine.Object.FindObjectOfType<T>();

                if (_ins == null)
                {
                    GameObject prefab = Resources.Load<GameObject>(typeof(T).Name);
                    if (prefab != null)
                    {
                        _ins = UnityEngine.Object.Instantiate<GameObject>(prefab).GetComponent<T>();
                    }
                }

                if (_ins == null)
                {
                    _ins = new GameObject().AddComponent<T>();
                    _ins.name = typeof(T).Name;
                }
            }
            return _ins;
        }
    }

    /// <summary>
    /// Cached after the first lookup; a destroyed object compares equal to null here, so the next
    /// access searches again.
    /// </summary>
    private static T _ins;
}
