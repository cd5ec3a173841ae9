using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The tests' one fixture: a fresh user data folder, the scene as the start makes it, and a battle.
/// </summary>
public static class Fixture
{
    // The battle's turn lines.
    public static readonly List<string> Log = new List<string>();
    static readonly string s_folder = Path.Combine(Path.GetTempPath(), "ballgame-tests-" + System.Environment.ProcessId);

    public static MBGame Start(int idMap, bool bMulti = false, params int[] idTypes)
    {
        if (Directory.Exists(s_folder))
        {
            Directory.Delete(s_folder, true);
        }
        DataMgr.DataFolder = s_folder;
        DataMgr.Instance().Load();
        Random.seed = 1;
        MBGame game = BattleHost.CreateScene(1);
        Log.Clear();
        game.OnTurnLog += Log.Add;
        game.StartBattle(idMap, BattleHost.Soldiers(bMulti ? 4 : 1), bMulti, idTypes.Length == 0 ? null : idTypes);
        return game;
    }
}
