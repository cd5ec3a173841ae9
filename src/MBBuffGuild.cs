/*
 * Defines the two guild pickups. The normal one counts turns and, each time three have passed,
 * replaces itself in MBBuffMgr with the next buff type at the same cell; touching it gives the
 * toucher a one-round GUILD status. The big one gives that status to every other player and then
 * to the toucher.
 */
using UnityEngine;

public class MBBuffGuild_Normal : MBBuff
{
    private const int LEVELUP_ROUND = 3;
    /// <summary>
    /// Turns seen by this instance; an upgrade creates a new object, so the count starts over for
    /// it.
    /// </summary>
    private int round = 0;

    public MBBuffGuild_Normal() : base()
    {
    }

    /// <summary>
    /// Upgrades every third turn up to GUILD_BIG.
    /// </summary>
    public override void OnNewTurn(int SubRound)
    {
        round++;
        if (round >= LEVELUP_ROUND)
        {
            round = 0;
            // Only types below GUILD_BIG advance; at GUILD_BIG the counter just resets.
            if (meType < (int)BUFF_TYPE.GUILD_BIG)
            {
                Vector3 pos = this.CellPos;
                int eType = meType + 1;

                // Removing destroys this object and drops it from the manager list before the
                // replacement is appended; MBBuffMgr.OnNewTurn walks its list backwards, so the
                // new entry is not visited again this turn.
                Singleton<MBBuffMgr>.Instance.RemoveFromList(this);
                Singleton<MBBuffMgr>.Instance.CreateBuff(eType, pos);
            }
        }
    }

    public override void OnSimulateCollisionEnter2D(PlayerBall ObjPlayer)
    {          
        //触发事件
        if(!ObjPlayer.Active)
            return;

        GameProcedure.PlaySound("battle_item");
        NGUITools.PlayGroupTween(gameObject, 1);

        EffectManager.Instance().AddEffectByRecycle("atlas", "bufftips_ref1", Vector3.zero, MB.MBMap.EffectRootTrans);

        MBStatusModule.AttachStatus(ObjPlayer, STATUS_TYPE.GUILD, 0, 1, "effect", "guildstatus");
    }
}

public class MBBuffGuild_Big : MBBuff
{

    public MBBuffGuild_Big() : base()
    {
    }

    public override void OnSimulateCollisionEnter2D(PlayerBall ObjPlayer)
    {
        //触发事件
        if (!ObjPlayer.Active)
            return;

        GameProcedure.PlaySound("battle_item");
        NGUITools.PlayGroupTween(gameObject, 1);

        EffectManager.Instance().AddEffectByRecycle("atlas", "bufftips_ref2", Vector3.zero, MB.MBMap.EffectRootTrans);
        int nPlayerCount = MBGame.Instance().GetPlayerCount();
        for (int index = 0; index < nPlayerCount; index++)
        {
            Ballbase objPlayer = MBGame.Instance().GetPlayerByIndex(index);
            if (objPlayer != null && objPlayer.id != ObjPlayer.id)
                MBStatusModule.AttachStatus(objPlayer, STATUS_TYPE.GUILD, 0, 1, "effect", "guildstatus");
        }

        MBStatusModule.AttachStatus(ObjPlayer, STATUS_TYPE.GUILD, 0, 1, "effect", "guildstatus");

    }
}
