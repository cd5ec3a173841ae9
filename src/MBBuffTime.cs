/*
 * Defines the two time pickups. The normal one upgrades every third turn like the other normal
 * pickups and, when touched, shows the haste effect on the toucher and passes -3 to its
 * AddNextTurn. The big one passes -3 to every player.
 */
using UnityEngine;

public class MBBuffTime_Normal : MBBuff
{
    private const int LEVELUP_ROUND = 3;
    private int round = 0;

    public MBBuffTime_Normal() : base()
    {
    }

    /// <summary>
    /// Upgrades every third turn up to TIME_BIG, in the same way as the speed buff.
    /// </summary>
    public override void OnNewTurn(int SubRound)
    {
        round++;
        if (round >= LEVELUP_ROUND)
        {
            round = 0;
            if (meType < (int)BUFF_TYPE.TIME_BIG)
            {
                Vector3 pos = this.CellPos;
                int eType = meType + 1;

                Singleton<MBBuffMgr>.Instance.RemoveFromList(this);
                Singleton<MBBuffMgr>.Instance.CreateBuff(eType, pos);
            }
        }
    }

    public override void OnSimulateCollisionEnter2D(PlayerBall ObjPlayer)
    {          
        //触发事件
        if (!ObjPlayer.Active)
            return;

        GameProcedure.PlaySound("battle_item");
        NGUITools.PlayGroupTween(gameObject, 1);

        EffectManager.Instance().AddEffectByRecycle("atlas", "bufftips_time1", Vector3.zero, MB.MBMap.EffectRootTrans);
        ObjPlayer.AddEffect("effect", "timehaste");
        // No status is attached, so nothing here counts down over later rounds.
        ObjPlayer.AddNextTurn(-3);
    }
}

public class MBBuffTime_Big : MBBuff
{

    public MBBuffTime_Big() : base()
    {
    }

    public override void OnSimulateCollisionEnter2D(PlayerBall ObjPlayer)
    {
        //触发事件
        if (!ObjPlayer.Active)
            return;

        // Unlike the other pickups, no group tween is played here.
        GameProcedure.PlaySound("battle_item");

        ObjPlayer.AddEffect("effect", "timehaste");
        EffectManager.Instance().AddEffectByRecycle("atlas", "bufftips_time2", Vector3.zero, MB.MBMap.EffectRootTrans);
        int nPlayerCount = MBGame.Instance().GetPlayerCount();
        for (int index = 0; index < nPlayerCount; index++)
        {
            PlayerBall objPlayer = (PlayerBall)MBGame.Instance().GetPlayerByIndex(index);
            // The loop does not skip the toucher, so it gets -3 along with every other non-null
            // player.
            if (objPlayer != null)
                objPlayer.AddNextTurn(-3);
        }
    }
}
