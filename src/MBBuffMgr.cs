/*
 * Owns the buff pickups on the board and decides when a new one appears. PreBornBuf or PreBornBuf1
 * rolls a drop chance and a weighted type, picks an edge-biased screen position, and either stores
 * the result through SavePreBornBuf in single player or has the room owner send it in a battle
 * message. OnNewTurn then ticks each live buff and spawns the stored one. Collisions route to the
 * touched buff and remove it, OnNewRound clears the board, and syncFlag marks whether the spawn
 * decision has been stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MBBuffMgr : Singleton<MBBuffMgr> 
{
    /// <summary>
    /// Screen size of one cell: the smaller of height/16 and width/10, e.g. 1080x1920 gives
    /// min(120, 108) = 108 pixels.
    /// </summary>
    private float cellScreenSize;
    private List<MBBuff> m_listBuff = new List<MBBuff>();

    public bool syncFlag { get; private set; }

    private bool m_bBorn = false;
    private int m_eTypeBorn = 0;
    private Vector3 m_vPos = Vector3.zero;

    /// <summary>
    /// Per-type weights out of 100 indexed by BUFF_TYPE, read by PreBornBuf; vecBuffTypeRate1 and
    /// mDropRate1 are the matching set for PreBornBuf1. All weights start at zero, so nothing is
    /// chosen until SetBuffRate fills them.
    /// </summary>
    public int[] vecBuffTypeRate = new int[11];
    public int[] vecBuffTypeRate1 = new int[11];
    public int mDropRate { get; set; }
    public int mDropRate1 { get; set; }
    public MBBuffMgr()
	{
        for (int i = 0; i < vecBuffTypeRate.Length; i++)
            vecBuffTypeRate[i] = 0;
        for (int i = 0; i < vecBuffTypeRate1.Length; i++)
            vecBuffTypeRate1[i] = 0;

        if (Screen.height / 16f > Screen.width / 10f)
            cellScreenSize = Screen.width / 10f;
        else
            cellScreenSize = Screen.height / 16f;
	}

    public void SetBuffRate(BUFF_TYPE eType, int nRate)
    {
        // The type value indexes the array directly, so it must lie in 0..10 to fit the 11 slots.
        vecBuffTypeRate[(int)eType] = nRate;
    }
	
    public void SetBuffRate1(BUFF_TYPE eType, int nRate)
    {
        vecBuffTypeRate1[(int)eType] = nRate;
    }

    public void OnNewTurn(int nSubRound)
    {
        int size = m_listBuff.Count;
        // Walked from the end because a buff's OnNewTurn may remove itself and append its upgrade;
        // the lower entries keep their indexes and the new one lies past the cursor.
        while (size > 0)
        {
            MBBuff base_buff = m_listBuff[--size];

            if (base_buff != null && base_buff.gameObject != null)
            {
                base_buff.OnNewTurn(nSubRound);
            }
        }

        if (m_bBorn)
        {
            // The stored position was multiplied by 10 in PreBornBuf, so dividing brings it back
            // to cell units, e.g. 34 becomes 3.4.
            MBBuff obj = MBBuff.CreateBuff(m_eTypeBorn, m_vPos / 10f);
            if(obj != null)
                m_listBuff.Add(obj);
        }
    }

    //重置网络同步标记
    public void ResetSyncFlag()
    {
        // Single player needs no remote decision, so the flag starts true; in multiplayer it stays
        // false until SavePreBornBuf runs.
        syncFlag = !MBGame.Instance().IsMultiPlayer();
    }

    public void PreBornBuf()
    {
        bool isCreate = false;

        int nRate = UnityEngine.Random.Range(0, 100);
        int nType = 0;
        Vector3 vPos = Vector3.zero;

        // First roll: 0..99 against mDropRate, so a rate of 30 goes on for rolls 0 to 29.
        if (nRate < mDropRate)
        {
            int nRateMax = 0;
            nRate = UnityEngine.Random.Range(0, 100);
            // Second roll picks a type by running sum: with weights 0, 20, 30 for types 0 to 2, a
            // roll of 25 passes the sum 20 and stops at type 2 with sum 50. If the weights total
            // under 100, high rolls pick nothing.
            for (int index = 0; index < 11; index++)
            {
                nRateMax += vecBuffTypeRate[index];
                if (nRate < nRateMax)
                {
                    isCreate = true;
                    nType = index;

                    vPos = this.RandomPosition();
                    vPos = MB.MBMap.ScreenToCell(vPos);
                    // Cell coordinates are rounded to one decimal and multiplied by 10, so 3.37
                    // becomes 34, a whole number that keeps its value through the ushort cast in
                    // the message.
                    vPos = new Vector3((float)System.Math.Round(vPos.x, 1), (float)System.Math.Round(vPos.y, 1));
                    vPos *= 10.0f;
                    break;
                }
            }
        }

        if (!MBGame.Instance().IsMultiPlayer())
        {
            this.SavePreBornBuf(isCreate, nType, vPos);
        }
        else
        {
            // Only the room owner decides in multiplayer; other clients leave the stored state
            // untouched here.
            if (!MBGame.Instance().IsRoomOwner())
                return;
            msg.MsgBattle msg = new msg.MsgBattle();
            if (isCreate)
            {
                msg.CreateSubBuff(1, nType, (ushort)vPos.x, (ushort)vPos.y);
            }
            else
            {
                // A message is still sent when nothing spawns, with zero in every field.
                msg.CreateSubBuff(0, 0, 0, 0);
            }
            msg.SendMsg();
        }
    }

    /// <summary>
    /// Same steps as PreBornBuf, using mDropRate1 and vecBuffTypeRate1.
    /// </summary>
    public void PreBornBuf1()
    {
        bool isCreate = false;

        int nRate = UnityEngine.Random.Range(0, 100);
        int nType = 0;
        Vector3 vPos = Vector3.zero;

        if (nRate < mDropRate1)
        {
            int nRateMax = 0;
            nRate = UnityEngine.Random.Range(0, 100);
            for (int index = 0; index < 11; index++)
            {
                nRateMax += vecBuffTypeRate1[index];
                if (nRate < nRateMax)
                {
                    isCreate = true;
                    nType = index;

                    vPos = this.RandomPosition();
                    vPos = MB.MBMap.ScreenToCell(vPos);
                    vPos = new Vector3((float)System.Math.Round(vPos.x, 1), (float)System.Math.Round(vPos.y, 1));
                    vPos *= 10.0f;
                    break;
                }
            }
        }

        if (!MBGame.Instance().IsMultiPlayer())
        {
            this.SavePreBornBuf(isCreate, nType, vPos);
        }
        else
        {
            if (!MBGame.Instance().IsRoomOwner())
                return;
            msg.MsgBattle msg = new msg.MsgBattle();
            if (isCreate)
            {
                msg.CreateSubBuff(1, nType, (ushort)vPos.x, (ushort)vPos.y);
            }
            else
            {
                msg.CreateSubBuff(0, 0, 0, 0);
            }
            msg.SendMsg();
        }
    }

    public void OnNewRound(int nRound)
    {
        this.Clear();
    }

    public void Clear()
    {
        if (m_listBuff != null)
        {
            int size = m_listBuff.Count;
            while (size > 0)
            {
                MBBuff element = m_listBuff[--size];
                // Entries are destroyed from the end; null entries and those whose object is gone
                // are skipped before the list is emptied.
                if (element != null && element.gameObject != null)
                    GameObject.Destroy(element.gameObject);
            }
        }
        m_listBuff.Clear();
    }

    public bool HasBuff()
    {
        return m_listBuff.Count > 0;
    }

    public void OnSimulateCollisionEnter2D(PlayerBall ObjPlayer, GameObject ObjTarget)
    {
        //触发事件
        if (!ObjPlayer.Active)
            return;

        // Targets without an MBBuff component are ignored; otherwise the absorb effect plays at
        // the target, the buff applies its own effect, and then it is destroyed and removed.
        MBBuff base_buff = ObjTarget.GetComponent<MBBuff>();
        if (base_buff != null)
        {
            EffectManager.Instance().AddEffectByRecycle("effect", "buffabsorb", ObjTarget.transform.position, MB.MBMap.EffectRootTrans);
            base_buff.OnSimulateCollisionEnter2D(ObjPlayer);
            RemoveFromList(base_buff);
        }
    }

    public void RemoveFromList(MBBuff CmpBase)
    {
        if (CmpBase == null)
            return;

        GameObject.Destroy(CmpBase.gameObject);
        m_listBuff.Remove(CmpBase);
    }

    Vector3 RandomPosition()
    {
        Vector3 pos = Vector3.zero;

        Rect rect = MB.MBMap.gameScreenSize;
		float fPicAdjust = 33f;
        int nRate = UnityEngine.Random.Range(0, 100);
        // 90 rolls in 100 place the buff on one of the four edges, the rest anywhere; x keeps 33
        // pixels from the sides and y keeps two cells from top and bottom.
        if (nRate < 90)
        {
            nRate = UnityEngine.Random.Range(0, 4);

            if (nRate == 0)//在左
            {
                pos.x = rect.xMin + fPicAdjust;
                pos.y = UnityEngine.Random.Range(rect.yMin + 2 * cellScreenSize, rect.yMax - 2 * cellScreenSize);
            }
            else if (nRate == 1)//在上
            {
                pos.x = UnityEngine.Random.Range(rect.xMin + fPicAdjust, rect.xMax - fPicAdjust);
                pos.y = rect.yMin + 2 * cellScreenSize;
            }
            else if (nRate == 2)//在右
            {
                pos.x = rect.xMax - fPicAdjust;
                pos.y = UnityEngine.Random.Range(rect.yMin + 2 * cellScreenSize, rect.yMax - 2 * cellScreenSize);
            }
            else//在下
            {
                pos.x = UnityEngine.Random.Range(rect.xMin + fPicAdjust, rect.xMax - fPicAdjust);
                pos.y = rect.yMax - 2 * cellScreenSize;
            }
        }
        else
        {
            pos.x = UnityEngine.Random.Range(rect.xMin + fPicAdjust, rect.xMax - fPicAdjust);
            pos.y = UnityEngine.Random.Range(rect.yMin + 2 * cellScreenSize, rect.yMax - 2 * cellScreenSize);
        }

        return pos;
    }

    public void GetBufByRange(System.Collections.ArrayList array, Vector3 pos, float radius)
    {
        for (int index = 0; index < m_listBuff.Count; index++)
        {
            MBBuff buff = m_listBuff[index] as MBBuff;
            // Adds the collider of each buff within radius of pos to the caller's list.
            if (buff.IsInRange(pos, radius))
                array.Add(buff.myCollider);
        }
    }

    // 圆形扫描
	public void CircleCast(List<MB.MyRaycastHit2D> list, Ballbase ball, Vector3 origin, float radius, Vector3 direction, float distance)
    {
        for (int index = 0; index < m_listBuff.Count; index++)
        {
            MBBuff buff = m_listBuff[index] as MBBuff;
            // Each buff is tested with its cell position and cell radius; hits are appended to
            // list by MBMap.CircleCast.
            MB.MBMap.CircleCast(list, origin, radius, direction, distance, 
                                                   buff.CellPos, buff.cellRadius, buff.myCollider, buff.myTrans);
        }
     }


    public void CreateBuff(int eType, Vector3 vPos)
    {
        MBBuff obj = MBBuff.CreateBuff(eType, vPos);
        if (obj != null)
            m_listBuff.Add(obj);
    }

    public void SavePreBornBuf(bool bBorn, int eType, Vector3 vPos)
    {
        // Stores the decision that the next OnNewTurn reads and marks it as received.
        this.syncFlag = true;
        m_bBorn = bBorn;
        m_eTypeBorn = eType;
        m_vPos = vPos;
    }
}
