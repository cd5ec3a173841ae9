/// <summary>
/// One lazily made instance of T, reached as Singleton&lt;T&gt;.Instance or through a derived class.
/// </summary>
public class Singleton<T> where T : new()
{
    static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new T();
            }
            return s_Instance;
        }
    }
}
