/*
 * Tests the buff pickups and the status effects on balls through the shared MBBuffMgr singleton
 * and MBStatusModule. Buffs are created or rolled directly on the manager, and the test advances
 * turns by hand or plays a shot. It then reads the buffs back with a range query. The status tests
 * attach effects by type or by chain id and drive round ends and turns on one ball. Every test
 * starts a new game with Fixture.Start first, because the manager is a singleton and keeps its
 * state between tests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BuffStatusTests
{
    static MBBuffMgr Mgr { get { return Singleton<MBBuffMgr>.Instance; } }

    /// <summary>
    /// Gathers every buff within 99 units of the origin, which covers the whole board, so the order
    /// of the list is the order in which the manager reports them.
    /// </summary>
    static List<MBBuff> Buffs()
    {
        ArrayList cols = new ArrayList();
        Mgr.GetBufByRange(cols, Vector3.zero, 99f);
        List<MBBuff> list = new List<MBBuff>();
        foreach (Collider2D col in cols)
        {
            list.Add(col.GetComponent<MBBuff>());
        }
        return list;
    }

    /// <summary>
    /// The angle is passed to Drag exactly as given, and the helper then plays frames until the
    /// turn settles, with the same 3000-frame cap as in the battle tests.
    /// </summary>
    static void Shoot(MBGame game, float angle = 270)
    {
        BattleHost.Drag(game.CurActivePlayer, angle, 6);
        for (int i = 0; i < 3000 && !game.IsOver && !game.IsWaitingForShot(); ++i)
        {
            BattleHost.Frames(1);
        }
    }

    static PlayerBall Pick(MBGame game, int eType)
    {
        // Clearing the buffs first makes the new buff the only one, so Buffs()[0] is that buff.
        Mgr.Clear();
        Mgr.CreateBuff(eType, new Vector3(5, 7, 0));
        PlayerBall picker = (PlayerBall)game.GetPlayerByIndex(0);
        // The picker gets a known velocity of 10 along x so that the push from the buff can be
        // checked exactly.
        picker.velocity = new Vector3(10, 0, 0);
        Mgr.OnSimulateCollisionEnter2D(picker, Buffs()[0].gameObject);
        return picker;
    }

    [Fact]
    public void DropRateZeroNeverSpawnsAndHundredSpawnsAtTheRolledCell()
    {
        MBGame game = Fixture.Start(2);
        for (int i = 0; i < 11; ++i)
        {
            // Only type 5 has a weight in the table of 11 types, so any drop must be of type 5.
            Mgr.SetBuffRate((BUFF_TYPE)i, i == 5 ? 100 : 0);
        }
        // With the drop rate at 0, even 500 rolls over 500 turns must spawn nothing.
        Mgr.mDropRate = 0;
        for (int i = 0; i < 500; ++i)
        {
            Mgr.PreBornBuf();
            Mgr.OnNewTurn(0);
        }
        Assert.False(Mgr.HasBuff());
        Mgr.mDropRate = 100;
        Shoot(game);
        MBBuff buff = Buffs()[0];
        Assert.Equal(5, buff.BuffType);
        Assert.InRange(buff.CellPos.x, 0, 10);
        Assert.InRange(buff.CellPos.y, 0, 14);
        // The x cell must be a multiple of 0.1: x times 10 equals its rounded value within 3
        // decimal places.
        Assert.Equal(Mathf.RoundToInt(buff.CellPos.x * 10), buff.CellPos.x * 10, 3);
    }

    [Fact]
    public void NormalSpeedBuffBecomesBigAfterThreeTurns()
    {
        Fixture.Start(2);
        Mgr.Clear();
        Mgr.CreateBuff(5, new Vector3(5, 7, 0));
        // A normal speed buff survives turns 1 and 2 and becomes the big type 6 on turn 3, staying
        // in the same cell.
        Mgr.OnNewTurn(1);
        Mgr.OnNewTurn(2);
        Assert.Equal(5, Buffs()[0].BuffType);
        Mgr.OnNewTurn(3);
        Assert.Equal(6, Buffs()[0].BuffType);
        Assert.Equal(new Vector3(5, 7, 0), Buffs()[0].CellPos);
    }

    [Fact]
    public void BigSpeedBuffGivesPickerTwoRoundsOthersOneAndPushesAtOnce()
    {
        MBGame game = Fixture.Start(2);
        PlayerBall picker = Pick(game, 6);
        Assert.Equal(2, picker.GetStatusModule().GetStatus(STATUS_TYPE.SPEED).Round);
        // The pickup pushes at once: 10 plus half the picker's speed plus 15, so with speed 20 the
        // result is 35.
        Assert.Equal(10 + picker.speed / 2 + 15, picker.velocity.x, 3);
        for (int i = 1; i < 4; ++i)
        {
            // The other three balls get the speed status for a single round.
            Assert.Equal(1, game.GetPlayerByIndex(i).GetStatusModule().GetStatus(STATUS_TYPE.SPEED).Round);
        }
    }

    [Fact]
    public void BigTimeBuffMovesEveryCooldownThreeTurnsEarlier()
    {
        MBGame game = Fixture.Start(2);
        for (int i = 0; i < 4; ++i)
        {
            ((PlayerBall)game.GetPlayerByIndex(i)).SetNextTurn(5);
        }
        Pick(game, 8);
        for (int i = 0; i < 4; ++i)
        {
            // Each cooldown label drops from 5 to 2.
            Assert.Equal("2", MyGui.GetLabel("Label_h_battle" + (i + 1)).text);
        }
    }

    [Fact]
    public void NewStageClearsTheBuffsAndTheLastStageRollsFromTheSecondTable()
    {
        MBGame game = Fixture.Start(2);
        Mgr.mDropRate = 0;
        // Only the second table has a drop rate here, so a buff that appears after the stage
        // change comes from that table.
        Mgr.mDropRate1 = 100;
        for (int i = 0; i < 11; ++i)
        {
            Mgr.SetBuffRate1((BUFF_TYPE)i, i == 7 ? 100 : 0);
        }
        // The buff at (50, 50) is still within the query range, so finding a single buff later
        // shows that it was cleared.
        Mgr.CreateBuff(5, new Vector3(50, 50, 0));
        foreach (MonsterBall monster in game.GetMonsters())
        {
            monster.AddDamage(monster.hp);
        }
        Shoot(game);
        // Round 1 means that killing every monster moved the game to the next stage.
        Assert.Equal(1, game.Round);
        Assert.Equal(7, Assert.Single(Buffs()).BuffType);
    }

    [Fact]
    public void StatusChainAttachesEachLink()
    {
        Ballbase ball = Fixture.Start(2).GetPlayerByIndex(1);
        // Chain id 1 attaches several statuses: the speed status is among them and the last link
        // returned is the attack buff.
        MBStatus last = MBStatusModule.AttachStatus(ball, 1);
        Assert.True(ball.GetStatusModule().TestStatus(STATUS_TYPE.SPEED));
        Assert.Equal(STATUS_TYPE.ATTACK_BUFF, last.IDStatus);
    }

    [Fact]
    public void StatusExpiresAfterItsRounds()
    {
        Ballbase ball = Fixture.Start(2).GetPlayerByIndex(1);
        MBStatusModule.AttachStatus(ball, STATUS_TYPE.ATTACK_BUFF, 50, 2, null, null);
        // A status with 2 rounds survives the first round end and is gone after the second.
        ball.GetStatusModule().OnRoundEnd();
        Assert.True(ball.GetStatusModule().TestStatus(STATUS_TYPE.ATTACK_BUFF));
        ball.GetStatusModule().OnRoundEnd();
        Assert.False(ball.GetStatusModule().HasStatus(STATUS_TYPE.ATTACK_BUFF));
        // IGNORE_ALL counts down on the ball's own turn, also once its skill is ready.
        ((PlayerBall)ball).SetNextTurn(0);
        MBStatusModule.AttachStatus(ball, STATUS_TYPE.IGNORE_ALL, 0, 1, null, null);
        ball.ToMyTurn(false);
        Assert.False(ball.GetStatusModule().HasStatus(STATUS_TYPE.IGNORE_ALL));
    }

    [Fact]
    public void SameStatusTwiceAndFaintWhileInvincibleAreRefused()
    {
        Ballbase ball = Fixture.Start(2).GetPlayerByIndex(1);
        Assert.NotNull(MBStatusModule.AttachStatus(ball, STATUS_TYPE.INVINCIBLE, 0, 2, null, null));
        // A second copy of the same status returns null instead of stacking.
        Assert.Null(MBStatusModule.AttachStatus(ball, STATUS_TYPE.INVINCIBLE, 0, 2, null, null));
        // A faint is refused while the ball is invincible.
        Assert.Null(MBStatusModule.AttachStatus(ball, STATUS_TYPE.MAKE_FAINT, 0, 2, null, null));
    }

    [Fact]
    public void FriendSpeedAttackStatusMakesTheStruckTeamBallActive()
    {
        MBGame game = Fixture.Start(2, false, 2001, 1001, 2001, 2001);
        Ballbase knight = game.GetPlayerByIndex(1);
        MBStatusModule.AttachStatus(game.GetPlayerByIndex(0), STATUS_TYPE.MUL_FRIENDSPEED_ATTACK, 3, 1, null, null);
        BattleHost.Drag(game.CurActivePlayer, 180, 6);
        // Runs up to 300 frames until the struck ball starts moving, then checks that it became an
        // active ball.
        for (int i = 0; i < 300 && !knight.isMoving; ++i)
        {
            BattleHost.Frames(1);
        }
        Assert.True(knight.BeActive);
    }

    [Fact]
    public void AttackBuffRaisesTheBulletDamage()
    {
        MBGame game = Fixture.Start(2, false, 2001, 3001, 2001, 2001);
        MonsterBall goblin = game.GetMonsters()[0];
        MBStatusModule.AttachStatus(game.GetPlayerByIndex(1), 2);
        Shoot(game, 180);
        // The goblin loses exactly 60 hp, the bullet damage once the attack buff from chain 2 is
        // applied.
        Assert.Equal(goblin.maxHp - 60, goblin.hp);
    }
}
