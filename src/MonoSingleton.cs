using UnityEngine;

/// <summary>
/// Base for the scene's one-of-a-kind behaviours. Instance is the scene's one T, found on first
/// use; subclasses keep their own Awake and Start.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }
}
