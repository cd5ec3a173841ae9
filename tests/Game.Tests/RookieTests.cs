/*
 * Tests the tutorial popups: which picture shows, whether the battle pauses for it, and how seen
 * tutorials are stored under local data "rookie". Shown steps one frame and reads the title if the
 * OK button is up. Paused checks that battle time stood still over one frame. Start marks the
 * given tutorial types as seen and dismisses the map 1 "First Battle" popup.
 */
using UnityEngine;
using Xunit;

public class RookieTests
{
    static GameObject Ctrl(string name)
    {
        return MyGui.GetCtrl(name);
    }

    // The tutorial picture shows once its texture has loaded (a frame later).
    static string Shown()
    {
        BattleHost.Frames(1);
        GameObject ok = Ctrl("Button_ok_guide");
        // Returns null when no popup is up, so Assert.Null(Shown()) checks that none is showing.
        return ok && ok.activeInHierarchy ? MyGui.GetLabel("Label_title_guide").text : null;
    }

    // A battle on map 1 past its first tutorial, the tutorials seen marked as seen.
    static MBGame Start(params int[] seen)
    {
        MBGame game = Fixture.Start(1);
        foreach (int type in seen)
        {
            // Types passed in are saved as seen before the first popup is dismissed.
            DataMgr.Instance().SetLocalData("rookie", type, "type", "1");
        }
        Assert.Equal("First Battle", Shown());
        NGUITools.Click(Ctrl("Button_ok_guide"));
        return game;
    }

    // A paused battle does not advance its time over a frame.
    static bool Paused()
    {
        float time = MBGame.CurTime;
        BattleHost.Frames(1);
        return time == MBGame.CurTime;
    }

    static void Settle(MBGame game)
    {
        // The loop body is empty because each Paused() call in the condition steps one frame. The
        // loop stops when the game ends, when it waits for a shot, when a popup pauses it, or
        // after 3000 tries.
        for (int i = 0; i < 3000 && !game.IsOver && !game.IsWaitingForShot() && !Paused(); ++i)
        {
        }
    }

    [Fact]
    public void FirstBattleShowsOnceOnMapOne()
    {
        MBGame game = Fixture.Start(1);
        // The popup pauses the battle at start, and OK resumes it.
        Assert.True(Paused());
        Assert.Equal("First Battle", Shown());
        NGUITools.Click(Ctrl("Button_ok_guide"));
        Assert.False(Paused());
        Assert.Null(Shown());
        // Dismissing the popup saves type 1 as seen, so restarting map 1 does not pause. A fresh
        // fixture on map 2 does not pause either.
        Assert.Equal("1", DataMgr.Instance().GetString("rookie", 1, "type"));
        game.StartBattle(1, BattleHost.Soldiers(1), false);
        Assert.False(Paused());
        Fixture.Start(2);
        Assert.False(Paused());
    }

    [Fact]
    public void BossDieShowsBeforeTheWin()
    {
        MBGame game = Start(2, 3, 4, 5, 7);
        for (int stage = 0; stage < 2; ++stage)
        {
            foreach (MonsterBall m in game.GetMonsters())
            {
                // Damage equal to the current hp kills every monster, and the shot that follows
                // moves on. Two rounds clear both stages.
                m.AddDamage(m.hp);
            }
            BattleHost.Drag(game.CurActivePlayer, 270, 6);
            Settle(game);
        }
        // The battle is not over while the boss popup is up; the win only comes after OK.
        Assert.False(game.IsOver);
        Assert.Equal("Boss Defeated", Shown());
        NGUITools.Click(Ctrl("Button_ok_guide"));
        Assert.True(game.IsWin);
    }

    [Fact]
    public void FirstHitPlayerReplaysTheHitAfterOk()
    {
        MBGame game = Start(2, 3, 4, 5);
        Ballbase friend = game.GetPlayerByIndex(1);
        Vector3 pos = friend.CellPos;
        BattleHost.Drag(game.CurActivePlayer, 180, 6);
        Settle(game);
        Assert.Equal("Friend Hit", Shown());
        // The friend has not moved while the popup holds the hit. After OK the hit is replayed,
        // and the friend moves within 5 frames.
        Assert.Equal(pos, friend.CellPos);
        NGUITools.Click(Ctrl("Button_ok_guide"));
        BattleHost.Frames(5);
        Assert.NotEqual(pos, friend.CellPos);
    }

    [Fact]
    public void GuideRunsItsSteps()
    {
        Fixture.Start(2);
        // Rookie.Test(1, 0, 0) is false before the guide runs and true once its last popup is
        // dismissed.
        Assert.False(Rookie.Test(1, 0, 0));
        Rookie.OpenLogic(1, 0);
        Assert.Equal("Skills", Shown());
        NGUITools.Click(Ctrl("Button_ok_guide"));
        BattleHost.Frames(3);
        string help = MyGui.GetLabel("Label_desc_gr").text;
        NGUITools.Click(Ctrl("bg_gr"));
        // Clicking the background makes the description longer, ending at the full line checked
        // next.
        Assert.True(help.Length < MyGui.GetLabel("Label_desc_gr").text.Length);
        Assert.Equal("When the number on a head reaches zero, the skill is ready.", MyGui.GetLabel("Label_desc_gr").text);
        BattleHost.Frames(4);
        NGUITools.Click(Ctrl("bg_gr"));
        GameObject head = Ctrl("head_battle1");
        GameObject pointer = Ctrl("helplabel_rookie");
        // The pointer sits two levels below the head. While the pointer is up, the head's own
        // click is disabled, and the pointer's Lua both clicks the head and advances the guide.
        // Clicking the pointer enables the head again.
        Assert.Same(head.transform, pointer.transform.parent.parent);
        Assert.False(head.GetComponent<UIMessage>().enabled);
        Assert.Equal("BattleHeadClick(0);GuideClick();", pointer.GetComponent<UIMessage>().functionLua);
        NGUITools.Click(pointer);
        Assert.True(head.GetComponent<UIMessage>().enabled);
        Assert.Equal("Ready", Shown());
        NGUITools.Click(Ctrl("Button_ok_guide"));
        Assert.Null(Shown());
        Assert.True(Rookie.Test(1, 0, 0));
    }

    [Fact]
    public void LongPressOnAHeadShowsTheAttributes()
    {
        Fixture.Start(2);
        GameObject head = Ctrl("head_battle1");
        // A long press opens the attribute window, and releasing the press hides it.
        NGUITools.LongPress(head);
        UILabel attr = GameObject.Find("window_battleattribute(Clone)").GetComponentInChildren<UILabel>();
        Assert.StartsWith("Knight  hp", attr.text);
        NGUITools.Press(head, false);
        Assert.False(attr.gameObject.activeInHierarchy);
    }
}
