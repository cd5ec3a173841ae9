/// <summary>
/// The signed-in user; the start sets idUser.
/// </summary>
public class HtttpManager
{
    static HtttpManager s_Instance;

    public long idUser;

    public static HtttpManager Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = new HtttpManager();
        }
        return s_Instance;
    }
}
