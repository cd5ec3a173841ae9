/*
 * Checks the battle window against the game state. It covers the header labels and bars at start,
 * the team bar after hitting a damage wall, the boss bar on stage 2, the charge popups, and
 * teardown and rebuild across EndBattle and StartBattle. Settle steps frames until a shot is
 * awaited. Place moves a ball's cell and world position together. Charge presses on the mage and
 * drags 6 units down for a given number of frames, then releases.
 */
using UnityEngine;
using Xunit;

public class WindowTests
{
    static void Settle(MBGame game)
    {
        for (int i = 0; i < 3000 && !game.IsWaitingForShot(); ++i)
        {
            BattleHost.Frames(1);
        }
    }

    static void Place(Ballbase ball, float x, float y)
    {
        ball.CellPos = new Vector3(x, y, 0);
        // Cell and world position are set together, so the ball is drawn where its cell says it
        // is.
        ball.transform.position = MB.MBMap.CellToWorld(ball.CellPos);
    }

    [Fact]
    public void StartShowsTheBattle()
    {
        MBGame game = Fixture.Start(2);
        Assert.Equal("STAGE  1", MyGui.GetLabel("Label5_h_battle").text);
        Assert.Equal("0", MyGui.GetLabel("Label4_h_battle").text);
        Assert.Equal(game.maxHp + "/" + game.maxHp, MyGui.GetLabel("Label_m_battle").text);
        Assert.Equal(1f, MyGui.GetSlider("Slider_myself_battle").value);
        Assert.False(MyGui.GetSlider("Slider_enemy_battle").gameObject.activeSelf);
    }

    [Fact]
    public void DamageWallLowersTheTeamBar()
    {
        MBGame game = Fixture.Start(2);
        Place(game.CurActivePlayer, 1.5f, 7);
        BattleHost.Drag(game.CurActivePlayer, 0, 6);
        // The menu button is disabled while the shot is in flight and enabled again once it
        // settles.
        Assert.False(MyGui.GetButton("Button_menu_battle").isEnabled);
        Settle(game);
        Assert.True(game.hp < game.maxHp);
        // The bar must equal hp / maxHp to 3 decimal places.
        Assert.Equal((float)game.hp / game.maxHp, MyGui.GetSlider("Slider_myself_battle").value, 3);
        Assert.Equal(game.hp + "/" + game.maxHp, MyGui.GetLabel("Label_m_battle").text);
        Assert.True(MyGui.GetButton("Button_menu_battle").isEnabled);
    }

    [Fact]
    public void HurtingTheBossLowersTheBossBar()
    {
        MBGame game = Fixture.Start(2);
        foreach (MonsterBall m in game.GetMonsters())
        {
            // Killing every monster lets the shot move the battle to stage 2, where the boss bar
            // appears full.
            m.AddDamage(m.hp);
        }
        BattleHost.Drag(game.CurActivePlayer, 270, 6);
        Settle(game);
        UISlider bar = MyGui.GetSlider("Slider_enemy_battle");
        Assert.Equal("STAGE  2", MyGui.GetLabel("Label5_h_battle").text);
        Assert.True(bar.gameObject.activeSelf && MyGui.GetCtrl("bossbg_battle").activeSelf);
        Assert.Equal(1f, bar.value);
        MonsterBall boss = game.GetBoss();
        boss.AddDamage(1000);
        Assert.Equal((float)boss.hp / boss.maxHp, bar.value, 3);
    }

    static PlayerBall Charge(int nFrames)
    {
        MBGame game = Fixture.Start(2, false, 4001, 1001, 2001, 3001);
        PlayerBall mage = game.CurActivePlayer;
        Vector3 from = MB.MBMap.WorldToScreen(mage.transform.position);
        // The first frame presses on the mage's screen point. The held pointer then moves 6 world
        // units below the mage.
        Input.SetMouse(from, true);
        BattleHost.Frames(1);
        Input.SetMouse(MB.MBMap.WorldToScreen(mage.transform.position + Vector3.down * 6), true);
        BattleHost.Frames(nFrames);
        Assert.True(MyGui.GetCtrl("gathering_battle").activeSelf);
        Input.SetMouse(MB.MBMap.WorldToScreen(mage.transform.position + Vector3.down * 6), false);
        BattleHost.Frames(1);
        return mage;
    }

    [Fact]
    public void ChargeReleasedPastItsTriggerIsFantastic()
    {
        // Holding for 45 frames before release shows "fantastic" and sets the mage to ignore
        // gravity. Holding for only 3 frames shows "good", and gravity still applies.
        PlayerBall mage = Charge(45);
        Assert.True(MyGui.GetCtrl("fantastic_battle").activeSelf);
        Assert.Equal("Gravity Dash", MyGui.GetLabel("Label_skillname_battle").text);
        Assert.True(mage.IsIgnoreGravity());

        mage = Charge(3);
        Assert.True(MyGui.GetCtrl("good_battle").activeSelf);
        Assert.False(MyGui.GetCtrl("fantastic_battle").activeSelf);
        Assert.False(mage.IsIgnoreGravity());
    }

    [Fact]
    public void CloseReleasesAndTheWindowOpensAgain()
    {
        MBGame game = Fixture.Start(2);
        GameObject wall = MyGui.GetCtrl("wall_battle");
        GameObject wnd = MyGui.GetAnchor("Anchor_Center").transform.Find("window_battle").gameObject;
        Assert.NotNull(wall.transform.Find("wall_2(Clone)"));
        // EndBattle removes the cloned wall and map background and hides the window. StartBattle
        // shows the window again and clones the wall again.
        game.EndBattle();
        Assert.Null(wall.transform.Find("wall_2(Clone)"));
        Assert.Null(MyGui.GetCtrl("battle_bgobj").transform.Find("mapbg_2(Clone)"));
        Assert.False(wnd.activeSelf);
        game.StartBattle(2, BattleHost.Soldiers(1), false);
        Assert.True(wnd.activeSelf);
        Assert.NotNull(wall.transform.Find("wall_2(Clone)"));
    }
}
