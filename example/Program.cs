/*
 * Plays one scripted battle from the command line and prints its turn log. Main builds the scene
 * through BattleHost and starts the battle on the chosen map with one soldier, or four in multi
 * mode. It then steps one frame at a time until the battle ends or 60 shots have been taken. Each
 * frame it taps any visible tutorial OK button. On the local player's turn it aims, may arm the
 * off skill by tapping the player's head, and drags. Window reads the battle window's labels and
 * sliders when a turn log line reports monsters hit.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays a battle: dotnet run --project example -- [map] [multi]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // With no arguments this is map 1 in single mode; a second argument other than "multi" is
        // single mode too.
        int idMap = args.Length > 0 ? int.Parse(args[0]) : 1;
        bool bMulti = args.Length > 1 && args[1] == "multi";
        // A fixed seed: each run of the same command plays the same battle.
        UnityEngine.Random.seed = 1;
        MBGame game = BattleHost.CreateScene(1);
        game.OnTurnLog += Console.WriteLine;
        // This handler is added after the plain logger, so the window line prints just below the
        // log line that triggered it.
        game.OnTurnLog += s => { if (s.Contains("monsters hit")) Console.WriteLine(Window()); };
        game.StartBattle(idMap, BattleHost.Soldiers(bMulti ? 4 : 1), bMulti);
        int turns = 0;
        // turns counts shots, not frames, so the limit is 60 shots and the frames between shots
        // are not counted.
        while (!game.IsOver && turns < 60)
        {
            BattleHost.Frames(1);
            GameObject ok = MyGui.GetCtrl("Button_ok_guide");
            if (ok && ok.activeInHierarchy)
            {
                Console.WriteLine("tutorial: " + MyGui.GetLabel("Label_title_guide").text + " (tap OK)");
                NGUITools.Click(ok);
            }
            PlayerBall player = game.CurActivePlayer;
            if (player != null && player.IsMine() && game.IsWaitingForShot())
            {
                ++turns;
                // The drag points away from a live monster, a little to one side or the other each turn.
                Vector3 d = game.GetMonsters().Find(m => !m.IsDead()).CellPos - player.CellPos;
                // The angle points from the monster back through the player, plus an offset of
                // (turns % 5 - 2) * 8 that cycles -8, 0, 8, 16, -16 for turns 1 to 5; with a
                // monster straight to the right on turn 1 this gives 0 + 180 - 8 = 172.
                float angle = (float)(Math.Atan2(d.y, d.x) * 180 / Math.PI) + 180 + (turns % 5 - 2) * 8;
                bool bArmed = false;
                if (player.IsOffSkillAvailable())
                {
                    NGUITools.Click(MyGui.GetCtrl("head_battle" + (player.index + 1)));
                    // The skill counts as armed only if tapping the head made the go_battle
                    // control show.
                    bArmed = MyGui.GetCtrl("go_battle" + (player.index + 1)).activeSelf;
                }
                BattleHost.Drag(player, angle, 6);
                if (bMulti)
                {
                    // The shot starts when the server's echo comes back.
                    BattleHost.Frames(1);
                }
                if (bArmed)
                {
                    int frames = 0;
                    // The loop waits while the player's timed events hold it in place before it
                    // starts moving, and that frame count is printed as the cut-in length.
                    for (; player.isCoroutineIng && !player.isMoving; ++frames)
                    {
                        BattleHost.Frames(1);
                    }
                    Console.WriteLine("player " + (player.index + 1) + " taps its head: cut-in "
                        + player.GetSkillModule().GetOffSkillParam().name + " for " + frames + " frames, then launch");
                }
            }
        }
        Console.WriteLine(game.IsOver ? (game.IsWin ? "The battle is won." : "The battle is lost.") : "Turn limit reached.");
        game.EndBattle();
        return 0;
    }

    /// <summary>
    /// What the battle window's labels and bars show.
    /// </summary>
    static string Window()
    {
        UISlider boss = MyGui.GetSlider("Slider_enemy_battle");
        return "  window: " + MyGui.GetLabel("Label5_h_battle").text + ", money " + MyGui.GetLabel("Label4_h_battle").text
            + ", items " + MyGui.GetLabel("Label1_h_battle").text + ", eggs " + MyGui.GetLabel("Label2_h_battle").text + "/"
            + MyGui.GetLabel("Label3_h_battle").text + ", team " + MyGui.GetLabel("Label_m_battle").text + " bar "
            + MyGui.GetSlider("Slider_myself_battle").value.ToString("0.00") + (boss.gameObject.activeSelf ? ", boss bar " + boss.value.ToString("0.00") : "");
    }
}
