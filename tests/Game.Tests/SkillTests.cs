/*
 * Exercises player and monster skills on map 2, with chosen type ids for the team slots. Start
 * sets both buff drop rates to zero so no random buffs disturb the shots. Wait steps frames until
 * a shot is awaited or the battle ends, capped at 3000. Shoot waits on both sides of a drag. Tap,
 * Armed and Cd reach the head button, the armed marker and the countdown label for a team index,
 * and those control names count from 1. Results are read from the turn log, from hp and from ball
 * flags.
 */
using System.Collections.Generic;
using MB;
using UnityEngine;
using Xunit;

public class SkillTests
{
    static MBGame Start(params int[] idTypes)
    {
        MBGame game = Fixture.Start(2, false, idTypes);
        Singleton<MBBuffMgr>.Instance.mDropRate = 0;
        Singleton<MBBuffMgr>.Instance.mDropRate1 = 0;
        return game;
    }

    static void Wait(MBGame game)
    {
        for (int i = 0; i < 3000 && !game.IsOver && !game.IsWaitingForShot(); ++i)
        {
            BattleHost.Frames(1);
        }
    }

    static void Shoot(MBGame game, float angle)
    {
        Wait(game);
        BattleHost.Drag(game.CurActivePlayer, angle, 6);
        Wait(game);
    }

    static void Tap(int index)
    {
        NGUITools.Click(MyGui.GetCtrl("head_battle" + (index + 1)));
    }

    static bool Armed(int index)
    {
        return MyGui.GetCtrl("go_battle" + (index + 1)).activeSelf;
    }

    static string Cd(int index)
    {
        return MyGui.GetLabel("Label_h_battle" + (index + 1)).text;
    }

    [Fact]
    public void TeamBallHitFiresItsFriendSkillOnceATurn()
    {
        MBGame game = Start(2001, 1001, 2001, 2001);
        MonsterBall goblin = game.GetMonsters()[0];
        Shoot(game, 180);
        // After one shot, the log must name the skill on the goblin, and the goblin must be down
        // exactly 40 hp.
        Assert.Contains("Spin Blades>Goblin", Fixture.Log.Find(s => s.Contains("monsters hit")));
        Assert.Equal(goblin.maxHp - 40, goblin.hp);
    }

    [Fact]
    public void OffensiveSkillCountsDownArmsAtZeroAndRestarts()
    {
        MBGame game = Start(4001, 1001, 1001, 1001);
        PlayerBall mage = (PlayerBall)game.GetPlayerByIndex(0);
        string cds = "";
        // Each turn reads the countdown, then taps. A skill that isn't ready must not arm. Eight
        // turns must read 2 four times and then 1 four times before the countdown shows OK.
        for (int turn = 0; turn < 8; ++turn)
        {
            Wait(game);
            cds += Cd(0);
            Tap(0);
            Assert.False(Armed(0));
            Shoot(game, 90);
        }
        Assert.Equal("22221111", cds);
        Wait(game);
        Assert.Equal("OK", Cd(0));
        Tap(0);
        Assert.True(Armed(0));
        BattleHost.Drag(mage, 210, 6);
        // After 45 frames the armed mage is running a coroutine but not yet moving. It starts
        // moving within 10 more frames.
        BattleHost.Frames(45);
        Assert.True(mage.isCoroutineIng && !mage.isMoving);
        BattleHost.Frames(10);
        Assert.True(mage.isMoving);
        Wait(game);
        // The last hit line must show the countdown back at 2 and name the skill. The armed marker
        // then clears.
        Assert.Contains("off cd 2, skills: Rebound>", Fixture.Log.FindLast(s => s.Contains("monsters hit")));
        Assert.False(Armed(0));
    }

    [Fact]
    public void BeginSkillBeamsFollowTheShot()
    {
        MBGame game = Start(1001, 1001, 1001, 1001);
        PlayerBall knight = (PlayerBall)game.GetPlayerByIndex(0);
        // SetNextTurn(0) followed by Tap is how these tests arm a skill without waiting through
        // turns.
        knight.SetNextTurn(0);
        Tap(0);
        BattleHost.Drag(knight, 210, 6);
        List<int> angles = new List<int>();
        for (int i = 0; i < 100 && angles.Count == 0; ++i)
        {
            BattleHost.Frames(1);
            foreach (Transform t in MBMap.EffectRootTrans)
            {
                if (t.GetComponent<MBBulletRay>())
                {
                    // Each ray's angle is measured relative to the arrow. The first frame in which
                    // any ray appears must hold three rays, at 0, 15 and 30 degrees.
                    angles.Add(Mathf.RoundToInt(t.eulerAngles.z - knight.GetArrowRotate()));
                }
            }
        }
        Assert.Equal(new List<int> { 0, 15, 30 }, angles);
    }

    [Fact]
    public void MonsterSkillFiresWhenItsCountdownEndsUnlessFainted()
    {
        MBGame game = Start(1001, 1001, 1001, 1001);
        MonsterBall goblin = game.GetMonsters()[0];
        Shoot(game, 90);
        // "(0 fired)" on the last log line means no monster skill fired that turn. Fainting also
        // blocks it, and once the faint is removed, Bone Spin fires and shields the goblin.
        Assert.Contains("(0 fired)", Fixture.Log[Fixture.Log.Count - 1]);
        MBStatusModule.AttachStatus(goblin, STATUS_TYPE.MAKE_FAINT, 0, 1, "effect", "faint");
        Shoot(game, 90);
        Assert.Contains("(0 fired)", Fixture.Log[Fixture.Log.Count - 1]);
        MBStatusModule.DelStatus(goblin, STATUS_TYPE.MAKE_FAINT);
        Shoot(game, 90);
        Assert.Contains("Bone Spin>", Fixture.Log[Fixture.Log.Count - 1]);
        Assert.True(goblin.IsShield());
    }

    [Fact]
    public void ReviveBringsADeadMonsterBack()
    {
        MBGame game = Start();
        MonsterBall goblin = game.GetMonsters()[0];
        goblin.AddDamage(10000);
        Assert.True(goblin.IsDead());
        // Skill 305, fired by the second monster, brings the dead goblin back to full hp and makes
        // its object active again.
        MBSkill.CreateNew(game.GetMonsters()[1], Singleton<MBCfg>.Instance.GetSkillData(305)).Fire(MBGame.CurTime);
        Assert.Equal(goblin.maxHp, goblin.hp);
        Assert.True(goblin.gameObject.activeSelf);
    }

    [Fact]
    public void TransformSwapsBounceAndPassThrough()
    {
        MBGame game = Start(2001, 1001, 1001, 1001);
        PlayerBall archer = (PlayerBall)game.GetPlayerByIndex(0);
        // The archer passes through by default, and arming the skill switches it to bouncing.
        Assert.True(archer.IsThroughBall());
        archer.SetNextTurn(0);
        Tap(0);
        Assert.False(archer.IsThroughBall());
    }

    [Fact]
    public void FirstHitMonsterStopStopsTheBallAtTheFirstMonster()
    {
        MBGame game = Start(3001, 1001, 1001, 1001);
        PlayerBall miner = (PlayerBall)game.GetPlayerByIndex(0);
        MonsterBall goblin = game.GetMonsters()[0];
        miner.SetNextTurn(0);
        Tap(0);
        BattleHost.Drag(miner, 270, 6);
        // Steps frames until the goblin first loses hp, capped at 300. The miner must already be
        // asleep at that point and must stay on the same cell until the turn ends.
        for (int i = 0; i < 300 && goblin.hp == goblin.maxHp; ++i)
        {
            BattleHost.Frames(1);
        }
        Assert.True(miner.isSleeping);
        Vector3 pos = miner.CellPos;
        Wait(game);
        Assert.Equal(pos, miner.CellPos);
        Assert.InRange(pos.y, 9.0f, 10.0f);
    }

    [Fact]
    public void EveryHitWallDamageGrowsWithTheWallsHit()
    {
        // Straight up at the goblin, then off the left wall at it.
        int[] lost = new int[2];
        float[] angles = { 270, 293.2f };
        for (int k = 0; k < 2; ++k)
        {
            MBGame game = Start(4001, 1001, 1001, 1001);
            PlayerBall mage = (PlayerBall)game.GetPlayerByIndex(0);
            MonsterBall goblin = game.GetMonsters()[0];
            // Each run starts a fresh battle and puts the mage at cell (2, 4), so both shots start
            // from the same spot.
            mage.CellPos = new Vector3(2, 4, 0);
            mage.transform.position = MBMap.CellToWorld(mage.CellPos);
            mage.SetNextTurn(0);
            Tap(0);
            BattleHost.Drag(mage, angles[k], 6);
            for (int i = 0; i < 300 && goblin.hp == goblin.maxHp; ++i)
            {
                BattleHost.Frames(1);
            }
            lost[k] = goblin.maxHp - goblin.hp;
        }
        // One wall hit adds a fifth of the straight damage, using integer division. For example, a
        // straight hit of 50 means 50 + 10 = 60 off the wall.
        Assert.Equal(lost[0] + lost[0] / 5, lost[1]);
    }
}
