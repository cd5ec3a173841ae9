/*
 * Tests whole battles by driving the game one frame at a time. Each test builds a fresh match with
 * Fixture.Start. It moves the active ball with the helpers and sends a drag through BattleHost.
 * Then it runs frames and checks velocities, hit points, the turn order and the dynamic objects on
 * the map. Wait must come before each shot so that the previous turn has fully settled and a ball
 * is ready to be shot.
 */
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// Runs single frames until the game ends or asks for a shot, capped at 3000 frames so a stuck
    /// game fails the test instead of hanging it.
    /// </summary>
    static void Wait(MBGame game)
    {
        for (int i = 0; i < 3000 && !game.IsOver && !game.IsWaitingForShot(); ++i)
        {
            BattleHost.Frames(1);
        }
    }

    // Places the active ball at (x, y) and shoots it towards angle.
    static PlayerBall Shoot(MBGame game, float x, float y, float angle)
    {
        // Waiting first guarantees CurActivePlayer is the ball whose turn it is now, not the one
        // still rolling from the previous shot.
        Wait(game);
        PlayerBall p = game.CurActivePlayer;
        p.CellPos = new Vector3(x, y, 0);
        // CellPos alone does not move the object, so the world position is recomputed from the
        // cell to keep the two in step.
        p.transform.position = MB.MBMap.CellToWorld(p.CellPos);
        // The drag goes the opposite way to the shot, like a slingshot, and its length of 6 is
        // long enough to fire, unlike the 3 in ShortDragDoesNotShoot.
        BattleHost.Drag(p, angle + 180, 6);
        return p;
    }

    /// <summary>
    /// Returns the damage of the first hp change within 100 frames, or 0 if nothing hits in that
    /// time.
    /// </summary>
    static int FirstHit(Ballbase m)
    {
        int hp = m.hp;
        for (int i = 0; i < 100 && m.hp == hp; ++i)
        {
            BattleHost.Frames(1);
        }
        return hp - m.hp;
    }

    [Fact]
    public void WallReflectsThenBallStopsAndTurnPasses()
    {
        MBGame game = Fixture.Start(2);
        PlayerBall p = Shoot(game, 2, 2, 270);
        // Shooting down at 270 from row 2 reaches the lower wall within 3 frames, so an upward y
        // velocity shows the bounce.
        BattleHost.Frames(3);
        Assert.True(p.velocity.y > 0);
        Wait(game);
        Assert.True(p.isSleeping);
        Assert.Same(game.GetPlayerByIndex(1), game.CurActivePlayer);
    }

    [Fact]
    public void ShortDragDoesNotShoot()
    {
        MBGame game = Fixture.Start(2);
        Wait(game);
        PlayerBall p = game.CurActivePlayer;
        BattleHost.Drag(p, 90, 3);
        Assert.False(p.HasBeenShot());
        Assert.True(game.IsWaitingForShot());
    }

    [Fact]
    public void BouncingBallBouncesOffAndThroughBallPasses()
    {
        // The ids given to Fixture.Start choose the roster, so the first and the second shooter
        // here react differently to the monster.
        MBGame game = Fixture.Start(2, false, 1001, 2001, 1001, 1001);
        MonsterBall goblin = game.GetMonsters()[0];
        PlayerBall p = Shoot(game, 2, 2, 90);
        Assert.Equal(p.attack, FirstHit(goblin));
        BattleHost.Frames(5);
        // A few frames after the hit, a bouncing ball is below the goblin and heading down again.
        Assert.True(p.CellPos.y < goblin.CellPos.y && p.velocity.y < 0);
        Wait(game);
        p = Shoot(game, 2, 2, 90);
        Assert.True(FirstHit(goblin) > 0);
        BattleHost.Frames(10);
        // The second shooter also deals damage but ends above the goblin, so it went through.
        Assert.True(p.CellPos.y > goblin.CellPos.y);
    }

    [Fact]
    public void WeakPointHitDoesMoreThanBodyHit()
    {
        MBGame game = Fixture.Start(2);
        Shoot(game, 2, 2, 90);
        int body = FirstHit(game.GetMonsters()[0]);
        game = Fixture.Start(2);
        // Shooting down from 13.4 strikes the monster from the other side, which is where the weak
        // point is, so the first hit must exceed the body hit from below.
        Shoot(game, 2, 13.4f, 270);
        Assert.True(FirstHit(game.GetMonsters()[0]) > body);
    }

    [Fact]
    public void KillingTheLastStagesMonstersWins()
    {
        MBGame game = Fixture.Start(2);
        for (int stage = 0; stage < 2; ++stage)
        {
            Wait(game);
            foreach (MonsterBall m in game.GetMonsters())
            {
                // Every monster but the first is killed outright and the first is left on 1 hp, so
                // the stage ends only when the shot lands a hit.
                m.AddDamage(m == game.GetMonsters()[0] ? m.hp - 1 : m.hp);
            }
            Shoot(game, 2, 2, 90);
            Wait(game);
        }
        Assert.True(game.IsOver && game.IsWin);
    }

    [Fact]
    public void DamageWallTakesTeamHp()
    {
        MBGame game = Fixture.Start(2);
        Shoot(game, 2, 7, 180);
        BattleHost.Frames(3);
        // The wall costs a twentieth of team hp, using integer division: with maxHp 1000 that is
        // 50.
        Assert.Equal(game.maxHp / 20, game.maxHp - game.hp);
        bool bShown = false;
        foreach (Transform t in MB.MBMap.EffectRootTrans)
        {
            UILabel label = t.GetComponent<UILabel>();
            // The damage number must also appear as a label under the effect root.
            bShown |= label != null && label.text == (game.maxHp / 20).ToString();
        }
        Assert.True(bShown);
    }

    [Fact]
    public void LandMineHurtsAndIsSweptByTheMineSweeper()
    {
        MBGame game = Fixture.Start(2);
        Shoot(game, 3, 3, 90);
        BattleHost.Frames(3);
        // The mine costs a tenth of team hp and is removed once it has gone off.
        Assert.Equal(game.maxHp / 10, game.maxHp - game.hp);
        Assert.DoesNotContain(game.GetDynamicObjs(), d => d is LandMine);
        // With this roster the mine sweeper clears the mine, so team hp stays full while the mine
        // still disappears.
        game = Fixture.Start(2, false, 3001, 2001, 3001, 4001);
        Shoot(game, 3, 3, 90);
        BattleHost.Frames(3);
        Assert.Equal(game.maxHp, game.hp);
        Assert.DoesNotContain(game.GetDynamicObjs(), d => d is LandMine);
    }

    [Fact]
    public void GravityZoneSlowsTheBallAndItsEffectsEndWhenItLeaves()
    {
        MBGame game = Fixture.Start(2);
        PlayerBall p = Shoot(game, 5, 2, 90);
        BattleHost.Frames(5);
        // The speed must be more than 0.5 below what plain drag alone would leave after these
        // frames, which shows the zone slowed the ball.
        Assert.True(p.velocity.magnitude < p.speed - 6 * p.Drag * MBGame.FrameDelta - 0.5f);
        Assert.True(p.TestEffect("effect", "gravitybuff3"));
        // Runs up to 100 frames until the ball reaches row 10, past the zone, and then expects the
        // buff effect to be gone while the ball still moves.
        for (int i = 0; i < 100 && p.CellPos.y < 10; ++i)
        {
            BattleHost.Frames(1);
        }
        Assert.True(p.isMoving);
        Assert.False(p.TestEffect("effect", "gravitybuff3"));
    }

    [Fact]
    public void BallLeavesTheBlackHoleThatHeldIt()
    {
        MBGame game = Fixture.Start(2);
        DynamicObjBase hole = game.GetDynamicObjs().Find(d => d is MBBlackHole);
        PlayerBall p = Shoot(game, 5.5f, 5, 0);
        Wait(game);
        // After its turn the ball has been pulled onto the hole's cell.
        Assert.Equal(hole.CellPos, p.CellPos);
        // The next active ball is placed on the hole and shot away; being more than 2 cells off
        // after 10 frames means the hole did not hold it.
        p = Shoot(game, hole.CellPos.x, hole.CellPos.y, 135);
        BattleHost.Frames(10);
        Assert.True(Vector3.Distance(p.CellPos, hole.CellPos) > 2);
    }
}
