using System;
using UnityEngine;

/// <summary>
/// Plays a battle: dotnet run --project example -- [map] [multi]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int idMap = args.Length > 0 ? int.Parse(args[0]) : 1;
        bool bMulti = args.Length > 1 && args[1] == "multi";
        MBGame game = BattleHost.CreateScene(1);
        game.OnTurnLog += Console.WriteLine;
        game.StartBattle(idMap, BattleHost.Soldiers(bMulti ? 4 : 1), bMulti);
        int turns = 0;
        float angle = 250;
        while (!game.IsOver && turns < 60)
        {
            BattleHost.Frames(1);
            PlayerBall player = game.CurActivePlayer;
            if (player != null && player.IsMine() && game.IsWaitingForShot())
            {
                ++turns;
                angle = (angle + 37) % 360;
                BattleHost.Drag(player, angle, 6);
            }
        }
        Console.WriteLine(game.IsOver ? (game.IsWin ? "The battle is won." : "The battle is lost.") : "Turn limit reached.");
        return 0;
    }
}
