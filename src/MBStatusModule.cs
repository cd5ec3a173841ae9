/*
 * Keeps the list of statuses on one ball and drives their countdown. The static AttachStatus
 * overloads add a status by id or by a chain of config rows, refusing a second valid status of the
 * same id. The hooks OnRoundBegin, OnRoundEnd and OnMyTurn pass each status its hook and drop
 * spent ones, removing their visual effect through ClrStatus. Init must run first, since new
 * statuses take their owner from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MBStatusModule
{
    Ballbase m_ObjOwner = null;
    List<MBStatus> m_List = new List<MBStatus>();

    //static 函数
    public static MBStatus AttachStatus(Ballbase ObjRole, int nIDStatus, int nPower, int nTimes, string strAsset, string strEffectName)
    {
        if (ObjRole == null)
            return null;

        // Refused when the ball already holds a valid status of this id, or when MAKE_FAINT meets
        // INVINCIBLE; callers then get null.
        if (!ObjRole.GetStatusModule().IsEnableAttachStatus(nIDStatus))
            return null;

        return ObjRole.GetStatusModule().AddStatus(nIDStatus, nPower, nTimes, strAsset, strEffectName);
    }

    public static MBStatus AttachStatus(Ballbase ObjRole, int nIDStatusCfg)
    {
        MBStatus retStatus = null;
        if (ObjRole == null)
            return retStatus;

        do 
        {
            // Each config row gives id, power, rounds and effect names; int.Parse throws on a
            // non-numeric field.
            int nIDStatus = int.Parse(GameProcedure.GetData("status", nIDStatusCfg, "idstatus"));
            int nPower = int.Parse(GameProcedure.GetData("status", nIDStatusCfg, "power"));
            int nTimes = int.Parse(GameProcedure.GetData("status", nIDStatusCfg, "round"));
            string effectbun = GameProcedure.GetData("status", nIDStatusCfg, "effectbun");
            string effectname = GameProcedure.GetData("status", nIDStatusCfg, "effectname");
            MBStatus ObjStatus = AttachStatus(ObjRole, nIDStatus, nPower, nTimes, effectbun, effectname);
            // Config statuses start at once, so a SPEED row, for example, pushes the ball as it is
            // attached.
            if (ObjStatus != null)
                ObjStatus.OnRoundBegin(ObjRole.GetStatusModule());
            // Keeps the last link that attached; links refused as duplicates leave the earlier
            // result.
            retStatus = ObjStatus ?? retStatus;
            // The chain follows idnext until it reads 0 or below.
            nIDStatusCfg = int.Parse(GameProcedure.GetData("status", nIDStatusCfg, "idnext"));
        } while (nIDStatusCfg > 0);

        return retStatus;
    }

    public static void DelStatus(Ballbase ObjRole, int nIDStatus)
    {
        ObjRole.GetStatusModule().DelStatus(nIDStatus);
    }

    //对象函数
    public Ballbase GetOwner()
    {
        return m_ObjOwner;
    }

    public bool Init(Ballbase ObjOwner)
    {
        m_ObjOwner = ObjOwner;
        m_List.Clear();
        return true;
    }

    public bool IsEnableAttachStatus(int nIDStatus)
    {
        //已有重复状态，不能再加
        if (GetStatus(nIDStatus) != null)
            return false;

        //无敌时不会被眩晕
        if (nIDStatus == STATUS_TYPE.MAKE_FAINT && GetStatus(STATUS_TYPE.INVINCIBLE) != null)
            return false;

        return true;
    }

    public MBStatus AddStatus(int nIDStatus, int nPower, int nTimes, string strAsset, string strEffectName)
    {
        MBStatus ObjStatus = new MBStatus();
        ObjStatus.IDStatus = nIDStatus;
        ObjStatus.Power = nPower;
        ObjStatus.Round = nTimes;
        ObjStatus.strAsset = strAsset;
        ObjStatus.strEffect = strEffectName;
        ObjStatus.SetOwner(GetOwner());
        // SetStatus always returns true, so the status is always listed and returned; its effect
        // is added only when strAsset is not empty.
        if (SetStatus(ObjStatus))
            m_List.Add(ObjStatus);

        return ObjStatus;
    }

    public void DelStatus(int nIDStatus)
    {
        int size = m_List.Count;
        while (size > 0)
        {
            // Searches from the end and removes only the newest matching entry, clearing its
            // effect first.
            MBStatus buff = m_List[--size];
            if (buff.IDStatus == nIDStatus)
            {
                ClrStatus(buff);
                m_List.Remove(buff);
                break;
            }
        }
    }

    public MBStatus GetStatus(int nStatus)
    {
        int size = m_List.Count;
        while (size > 0)
        {
            MBStatus ObjStatus = m_List[--size];
            // Spent entries still in the list are ignored here, so they neither count as present
            // nor block a new attach of the same id.
            if (ObjStatus != null && ObjStatus.IDStatus == nStatus && ObjStatus.IsValid())
                return ObjStatus;
        }
        return null;
    }

    public bool TestStatus(int nStatus)
    {
        return GetStatus(nStatus) != null;
    }

    public bool HasStatus(int nStatus)
    {
        int size = m_List.Count;
        while (size > 0)
        {
            MBStatus ObjStatus = m_List[--size];
            // Unlike GetStatus, counts matching entries whatever their Round.
            if (ObjStatus != null && ObjStatus.IDStatus == nStatus)
                return true;
        }
        return false;
    }

    public void OnRoundEnd()
    {
        //只在状态时间最短的计算，如果还要回合切换购买，所有状态还要遍历一次
        int size = m_List.Count;
        while(size > 0)
        {
           // The backward walk keeps the remaining indexes valid while entries are removed.
           MBStatus ObjStatus = m_List[--size];
           if(!ObjStatus.IsValid())
           {
               ClrStatus(ObjStatus);
               m_List.Remove(ObjStatus);
           }
           else
           {
                // A status that is still valid is ticked and dropped at once if that tick spends
                // it.
                ObjStatus.OnRoundEnd(this);
                if (!ObjStatus.IsValid())
                {
                    ClrStatus(ObjStatus);
                    m_List.Remove(ObjStatus);
                }
           }
        }
    }

    public void OnRoundBegin()
    {
        //只在状态时间最短的计算，如果还要回合切换购买，所有状态还要遍历一次
        int size = m_List.Count;
        while (size > 0)
        {
            MBStatus ObjStatus = m_List[--size];
            if (ObjStatus.IsValid())
            {
                // For GUILD this subtracts a round before Execute, so a one-round GUILD is removed
                // right here.
                ObjStatus.OnRoundBegin(this);

                if (!ObjStatus.IsValid())
                {
                    ClrStatus(ObjStatus);
                    m_List.Remove(ObjStatus);
                }
            }
            else
            {
                ClrStatus(ObjStatus);
                m_List.Remove(ObjStatus);
            }
        }
    }

    public void OnMyTurn()
    {
        int size = m_List.Count;
        while (size > 0)
        {
            MBStatus ObjStatus = m_List[--size];
            if (ObjStatus.IsValid())
            {
                // Only IGNORE_ALL and IGNORE_ALLBULLET lose a round here.
                ObjStatus.OnMyTurn(this);

                if (!ObjStatus.IsValid())
                {
                    ClrStatus(ObjStatus);
                    m_List.Remove(ObjStatus);
                }
            }
            else
            {
                ClrStatus(ObjStatus);
                m_List.Remove(ObjStatus);
            }
        }
    }

    public bool SetStatus(MBStatus ObjStatus)
    {
        if( (!string.IsNullOrEmpty(ObjStatus.strAsset)) )
            ObjStatus.GetOwner().AddEffect(ObjStatus.strAsset, ObjStatus.strEffect, false);
        return true;
    }

    public void ClrStatus(MBStatus ObjStatus)
    {
        if ((!string.IsNullOrEmpty(ObjStatus.strAsset)))
            ObjStatus.GetOwner().DelEffect(ObjStatus.strAsset, ObjStatus.strEffect);
    }
}
