/*
 * Handles the large attack pickup being touched by a player ball: an inactive ball is ignored,
 * otherwise sound, tween and tip effect play and attack-up statuses go to every player.
 */
using UnityEngine;

public class MBBuffAttack_Big : MBBuff
{

    public MBBuffAttack_Big() : base()
    {
    }

    public override void OnSimulateCollisionEnter2D(PlayerBall ObjPlayer)
    {
        if (!ObjPlayer.Active)
            return;

        GameProcedure.PlaySound("battle_item");
        NGUITools.PlayGroupTween(gameObject, 1);
        EffectManager.Instance().AddEffectByRecycle("atlas", "bufftips_attack", Vector3.zero, MB.MBMap.EffectRootTrans);

        // The toucher gets two rounds at power 50, and OnRoundBegin runs at once; AttachStatus
        // returns null when the ball already holds a valid ATTACK_BUFF.
        MBStatus status = MBStatusModule.AttachStatus(ObjPlayer, STATUS_TYPE.ATTACK_BUFF, 50, 2, "effect", "attackup");
        if (status != null)
            status.OnRoundBegin(ObjPlayer.GetStatusModule());

        int nPlayerCount = MBGame.Instance().GetPlayerCount();
        for (int index = 0; index < nPlayerCount; index++)
        {
            Ballbase objPlayer = MBGame.Instance().GetPlayerByIndex(index);
            // Comparing id skips the toucher, so everyone else gets a single round.
            if (objPlayer != null && objPlayer.id != ObjPlayer.id)
                MBStatusModule.AttachStatus(objPlayer, STATUS_TYPE.ATTACK_BUFF, 50, 1, "effect", "attackup");
        }
    }
}
