/*
 * Drives the multiplayer battle through the in-process GameServer. A test stamps a message with
 * another user id and sends it, then steps frames. Some tests wrap GameServer.Receive so they can
 * record or rewrite each message before the game handles it. Each test starts map 2 with four
 * soldiers in multi mode, and covers one case: the shot echo, a remote rotate, buff rolls, synced
 * ray angles, a dead monster's ray, or the turn timeout.
 */
using System.Collections.Generic;
using MB;
using UnityEngine;
using Xunit;

public class MultiTests
{
    // Another user's client sends a message to the room.
    static void SendAs(long idUser, msg.MsgBattle m)
    {
        // The sender id is stamped before Send, so the message arrives as if that user's client
        // had sent it.
        m.idUser = idUser;
        GameServer.Send(m);
    }

    static void FramesUntil(System.Func<bool> done)
    {
        // The loop is capped at 3000 frames, so a condition that never comes true ends it instead
        // of hanging. The assert that follows then reports the failure.
        for (int i = 0; i < 3000 && !done(); ++i)
        {
            BattleHost.Frames(1);
        }
    }

    [Fact]
    public void LocalShotMovesOnlyWhenItsEchoComesBack()
    {
        PlayerBall ball = Fixture.Start(2, true).CurActivePlayer;
        Vector3 pos = ball.CellPos;
        // The drag alone leaves the ball where it was. It only moves once a few frames have passed
        // and its echo has come back through the server.
        BattleHost.Drag(ball, 270, 6);
        Assert.False(ball.HasBeenShot());
        Assert.True(pos == ball.CellPos);
        BattleHost.Frames(3);
        Assert.True(ball.HasBeenShot());
        Assert.False(pos == ball.CellPos);
    }

    [Fact]
    public void OtherUsersRotateTurnsItsArrow()
    {
        PlayerBall ball = Fixture.Start(2, true).CurActivePlayer;
        // With the local user set to 2, messages stamped with user 1 count as another user's.
        HtttpManager.Instance().idUser = 2;
        msg.MsgBattle m = new msg.MsgBattle();
        m.CreateSubPlayer((int)MSG_BATTLE_SUB_TYPE.ROTATE, 135);
        SendAs(1, m);
        BattleHost.Frames(1);
        Assert.Equal(135, Mathf.RoundToInt(ball.GetArrowRotate()));
    }

    [Fact]
    public void NonOwnerNeverRollsABuffAndSpawnsTheOwnersRoll()
    {
        MBGame game = Fixture.Start(2, true);
        HtttpManager.Instance().idUser = 2;
        List<MSG_BATTLE_SUB_TYPE> got = new List<MSG_BATTLE_SUB_TYPE>();
        System.Action<object> receive = GameServer.Receive;
        // Records each incoming sub-type, then hands the message to the saved handler so the game
        // still processes it.
        GameServer.Receive = o => { got.Add(((msg.MsgBattle)o).eSubType); receive(o); };
        msg.MsgBattle shot = new msg.MsgBattle();
        shot.CreateSubPlayer((int)MSG_BATTLE_SUB_TYPE.SHOOT, 90, 0, 0);
        SendAs(1, shot);
        // Waits until user 1's shot appears in the log, then runs 100 more frames so that any buff
        // roll from this client would have been sent.
        FramesUntil(() => Fixture.Log.Exists(s => s.Contains("(user1) angle")));
        BattleHost.Frames(100);
        Assert.DoesNotContain(MSG_BATTLE_SUB_TYPE.BUFF, got);
        // The turn has not passed yet, because the owner's roll has not arrived.
        Assert.Same(game.GetPlayerByIndex(0), game.CurActivePlayer);
        msg.MsgBattle roll = new msg.MsgBattle();
        roll.CreateSubBuff(1, (int)BUFF_TYPE.SPEED_NORMAL, 30, 90);
        SendAs(1, roll);
        FramesUntil(game.IsWaitingForShot);
        System.Collections.ArrayList buffs = new System.Collections.ArrayList();
        // Exactly one buff within 0.1 of cell (3, 9) shows that the roll received from user 1 was
        // spawned.
        Singleton<MBBuffMgr>.Instance.GetBufByRange(buffs, new Vector3(3, 9, 0), 0.1f);
        Assert.Single(buffs);
        Assert.Same(game.GetPlayerByIndex(1), game.CurActivePlayer);
    }

    [Fact]
    public void RandomRayWaitsForItsSyncedAngleAndFiresAtIt()
    {
        MBGame game = Fixture.Start(2, true);
        MBSkillModel skills = game.GetMonsters()[0].GetSkillModule();
        skills.AddMonsterSkill(new EmitParam { idSkill = 301, cd = 1 });
        bool bSyncedBefore = true;
        System.Action<object> receive = GameServer.Receive;
        // Records whether the monster already counted as synced when the SYNC message arrived. It
        // also sets the third parameter to 123, so the ray's angle can only have come from the
        // message.
        GameServer.Receive = o =>
        {
            msg.MsgBattle m = (msg.MsgBattle)o;
            if (m.eSubType == MSG_BATTLE_SUB_TYPE.SYNC)
            {
                bSyncedBefore = skills.IsMonsterSynced();
                m.listParam[2] = 123;
            }
            receive(o);
        };
        BattleHost.Drag(game.CurActivePlayer, 270, 6);
        MBBulletRay ray = null;
        FramesUntil(() => (ray = FindRay()) != null);
        // False means the skill was still waiting for the sync when the message came in.
        Assert.False(bSyncedBefore);
        Assert.Equal(123, Mathf.RoundToInt(ray.transform.eulerAngles.z));
    }

    [Fact]
    public void MonsterKilledInTheShotDoesNotHoldTheTurnForItsRay()
    {
        MBGame game = Fixture.Start(2, true);
        MonsterBall monster = game.GetMonsters()[0];
        monster.GetSkillModule().AddMonsterSkill(new EmitParam { idSkill = 301, cd = 1 });
        BattleHost.Drag(game.CurActivePlayer, 270, 6);
        BattleHost.Frames(1);
        // The monster has a ray skill loaded and is killed one frame into the shot. The turn must
        // still pass to player 1.
        monster.AddDamage(100000);
        FramesUntil(() => game.CurActivePlayer != game.GetPlayerByIndex(0));
        Assert.Same(game.GetPlayerByIndex(1), game.CurActivePlayer);
    }

    static MBBulletRay FindRay()
    {
        // Looks only at the direct children of the effect root and returns the first ray it finds.
        foreach (Transform t in MBMap.EffectRootTrans)
        {
            MBBulletRay ray = t.GetComponent<MBBulletRay>();
            if (ray)
            {
                return ray;
            }
        }
        return null;
    }

    [Fact]
    public void TurnWithNoShotTimesOutAfter18SecondsAndPasses()
    {
        MBGame game = Fixture.Start(2, true);
        // The first 530 frames must not time out. The loop after them waits for the turn to pass,
        // and the log then has to show the timeout line for turn 1.
        BattleHost.Frames(530);
        Assert.DoesNotContain(Fixture.Log, s => s.Contains("timed out"));
        FramesUntil(() => game.CurActivePlayer != game.GetPlayerByIndex(0));
        Assert.Contains("turn 1: player 1 timed out", Fixture.Log);
        Assert.Same(game.GetPlayerByIndex(1), game.CurActivePlayer);
    }
}
