/// <summary>
/// The game's entry points the battle calls: table data, and PlaySound, a plain stand-in for the sound device (nothing plays).
/// </summary>
public class GameProcedure
{
    public static string GetData(string table, int id, string column)
    {
        return DataMgr.Instance().GetString(table, id, column);
    }

    public static void PlaySound(string name)
    {
        // Stand-in for the sound device: sound is not rebuilt, so nothing plays.
    }
}
