/// <summary>
/// Simple Singleton
/// </summary>
public class SBehaviourSingleton<T> : UnityEngine.MonoBehaviour where T : UnityEngine.MonoBehaviour
{

    public SBehaviourSingleton()
    {

    }

    private static volatile T m_instance;
    public static T Inst
    {
        get
        {
            if (m_instance == null)
            {
                // The first access finds an existing T in the loaded scene. If there is none, it
                // creates a new GameObject named after T with T attached.
                m_instance = UnityEngine.GameObject.FindObjectOfType(typeof(T)) as T;
                if (m_instance == null)
                {
                    m_instance = new UnityEngine.GameObject(typeof(T).Name, typeof(T)).GetComponent<T>() as T;
                }
            }

            return m_instance;
        }
    }

    /// <summary>
    /// Unlike Inst, this never finds or creates an instance.
    /// </summary>
    public static bool IsNull()
    {
        if (m_instance == null)
            return true;
        else
            return false;
    }

    public static TCast GetInstance<TCast>() where TCast : class, new()
    {
        // Gives null when the instance is not a TCast.
        return Inst as TCast;
    }
}
