/// <summary>
/// Simple Singleton
/// </summary>
public abstract class SSingleton<T> where T : class, new()
{
    protected SSingleton()
    {

    }

    private static volatile T m_instance;
    public static T Inst
    {
        get
        {
            if (m_instance == null)
            {
                // Built on first access; Initialize then runs right after construction, before any
                // caller gets the instance.
                m_instance = new T();
                (m_instance as SSingleton<T>).Initialize();
            }

            return m_instance;
        }
    }

    protected virtual void Initialize()
    {

    }
}
