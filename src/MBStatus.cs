/*
 * Defines the status ids and the status object that a ball carries. Each status counts its Round
 * down at exactly one hook: GUILD at round begin, IGNORE_ALL and IGNORE_ALLBULLET on the owner's
 * turn, all others at round end. A status is valid only while Round is above zero. Execute applies
 * the instant part of SPEED and HP.
 */
using UnityEngine;

public class STATUS_TYPE
{
    public const int SPEED = 1;  //加速
    public const int ATTACK_BUFF = 2; //子弹威力buff
    public const int MAKE_FAINT = 3; //眩晕对方
    public const int GUILD = 4; //驾驭击飞回合
    public const int INVINCIBLE = 5; //无敌
    public const int WEAK = 6;  //虚弱
    public const int HP = 7;  //回复hp
    public const int MUL_FRIENDSPEED_ATTACK = 8;  //功率子弹速度
    public const int IGNORE_ALLBULLET = 9;  //无视所有子弹
    public const int IGNORE_ALL = 10;  //无视一切伤害
    public const int ANTI_ABSORPTION = 12;
    public const int ANTI_OFF_NEG = 14;
}

public class MBStatus
{
    /// <summary>
    /// Ball set by MBStatusModule.AddStatus; Execute uses it for the heal effect position.
    /// </summary>
    private Ballbase m_ObjOwner = null;
    public MBStatus()
    {
    }
    public TargetType TargetType
    {
        get;
        set;
    }
    public int IDStatus
    {
        get;
        set;
    }
    public int StatusKind
    {
        get;
        set;
    }
    public int Round
    {
        get;
        set;
    }
    public int Power
    {
        get;
        set;
    }
    public int Times
    {
        get;
        set;
    }
    public string strEffect
    {
        get;
        set;
    }
    public string strAsset
    {
        get;
        set;
    }
    public void SetOwner(Ballbase owner)
    {
        m_ObjOwner = owner;
    }
    public Ballbase GetOwner()
    {
        return this.m_ObjOwner;
    }
    //对于持续性Status，为了降低类继承制作难度（内存），简单起见，通用属性放到此类上

    public bool IsValid()
    {
        // A status at 0 or below is spent; the module drops it on its next pass.
        if (Round <= 0)
            return false;
        return true;
    }

    public void OnRoundBegin(MBStatusModule ObjOwner)
    {
        if (!IsValid())
            return;

        //若回合开始加速后，需要按实际回合数减少一次，因为马上对应到新的为回合结束（即将冲刺）
        if (IDStatus == STATUS_TYPE.GUILD)
            Round--;

        Execute(ObjOwner);
    }

    public void OnRoundEnd(MBStatusModule ObjOwner)
    {
        //OnRoundBegin时判断一次状态是否有效；此函数判断过一遍后不会再进来
        if (!IsValid())
            return;

        //回合开始时触发一次，本回合结束时又减少一次
        if (IDStatus == STATUS_TYPE.IGNORE_ALL 
            || IDStatus == STATUS_TYPE.IGNORE_ALLBULLET 
            || IDStatus == STATUS_TYPE.GUILD)
            return;

        // E.g. a SPEED status made with 2 rounds turns 1 at the first round end and 0, spent, at
        // the second.
        Round--;
    }

    public void OnMyTurn(MBStatusModule ObjOwner)
    {
        if (!IsValid())
            return;

        if (IDStatus == STATUS_TYPE.IGNORE_ALL
            || IDStatus == STATUS_TYPE.IGNORE_ALLBULLET)
            Round--;
    }

    public void  Execute(MBStatusModule ObjOwner)
    {
        if (IDStatus == STATUS_TYPE.SPEED)
        {
            Ballbase ObjRole = ObjOwner.GetOwner();
            // Adds speed/2 + 15 along the current heading, so speed 40 adds 35; a ball at rest has
            // a zero normalized vector, so its velocity stays unchanged.
            Vector3 direction = ObjRole.velocity + ObjRole.velocity.normalized * (ObjRole.speed / 2 + 15);
            ObjRole.velocity = direction;
            Debug.LogWarning("Buff Speed Status Trigger");
        }
        else if (IDStatus == STATUS_TYPE.HP)
        {
            int nHpMax = MBGame.Instance().hp;
            // Heal uses the game's base hp raised by Power percent, then takes Power percent of
            // that: hp 1000 and Power 10 give 1100 and a heal of 110.
            nHpMax += Mathf.FloorToInt(nHpMax * Power / 100.0f);
            ObjOwner.GetOwner().hp += Mathf.FloorToInt(nHpMax * Power / 100.0f);
            EffectManager.Instance().AddEffectByRecycle("effect", "heart", GetOwner().myTrans.position, MB.MBMap.EffectRootTrans);
        }
        else if (IDStatus == STATUS_TYPE.ATTACK_BUFF)//移动到算子弹攻击力处
        {
            //nPower % 增加攻击力
            //攻击力增加放移动到算子弹攻击力处
        }
    }

}
