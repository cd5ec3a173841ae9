/*
 * Defines the two speed pickups. The normal one upgrades itself every third turn through MBBuffMgr
 * and, when touched, gives the toucher a two-round SPEED status that fires at once. The big one
 * also hands every other player a one-round SPEED status.
 */
using UnityEngine;

public class MBBuffSpeed_Normal : MBBuff
{
    private const int LEVELUP_ROUND = 3;
    /// <summary>
    /// Counts turns for this instance only; the replacement created on upgrade starts again from
    /// zero.
    /// </summary>
    private int round = 0;

    public MBBuffSpeed_Normal() : base()
    {
    }

    /// <summary>
    /// Every third turn this buff replaces itself with the next type at the same cell, until the
    /// type reaches SPEED_BIG.
    /// </summary>
    public override void OnNewTurn(int SubRound)
    {
        round++;
        if (round >= LEVELUP_ROUND)
        {
            round = 0;
            if (meType < (int)BUFF_TYPE.SPEED_BIG)
            {
                Vector3 pos = this.CellPos;
                int eType = meType + 1;

                // RemoveFromList destroys this object and removes it before CreateBuff appends the
                // upgrade at the same cell position.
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

        EffectManager.Instance().AddEffectByRecycle("atlas", "bufftips_speed", Vector3.zero, MB.MBMap.EffectRootTrans);
        // OnRoundBegin runs Execute immediately, which for SPEED adds speed/2 + 15 along the
        // ball's current heading; if a valid SPEED status is already held, AttachStatus returns
        // null and nothing fires.
        MBStatus status = MBStatusModule.AttachStatus(ObjPlayer, STATUS_TYPE.SPEED, 0, 2, "effect", "speedup");
        if(status != null)
            status.OnRoundBegin(ObjPlayer.GetStatusModule());
    }
}

public class MBBuffSpeed_Big : MBBuff
{

    public MBBuffSpeed_Big() : base()
    {
    }

    public override void OnSimulateCollisionEnter2D(PlayerBall ObjPlayer)
    {
        //触发事件
        if (!ObjPlayer.Active)
            return;

        GameProcedure.PlaySound("battle_item");
        NGUITools.PlayGroupTween(gameObject, 1);

        EffectManager.Instance().AddEffectByRecycle("atlas", "bufftips_speed", Vector3.zero, MB.MBMap.EffectRootTrans);
        int nPlayerCount = MBGame.Instance().GetPlayerCount();
        for (int index = 0; index < nPlayerCount; index++ )
        {
            Ballbase objPlayer = MBGame.Instance().GetPlayerByIndex(index);
            // Others get one round without the immediate push; the toucher is handled after the
            // loop.
            if(objPlayer != null && objPlayer.id != ObjPlayer.id)
                MBStatusModule.AttachStatus(objPlayer, STATUS_TYPE.SPEED, 0, 1, "effect", "speedup");
        }

        MBStatus status = MBStatusModule.AttachStatus(ObjPlayer, STATUS_TYPE.SPEED, 0, 2, "effect", "speedup");
        if(status != null)
            status.OnRoundBegin(ObjPlayer.GetStatusModule());
    }
}
