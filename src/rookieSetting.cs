/*
 * Runs the tutorial prompts. Battle prompts, types 1 to 7, open an image panel once per type on
 * map 1, pause the game, and on confirmation store a done flag and resume. Logic guides load a
 * list of nodes for an id and sub id and show them one by one in image, help or logic panels. At
 * the end of the list they save the pair and open the next sub id. Done flags live in local data
 * under the type, or under id*100 + sub for guides.
 */
using UnityEngine;

public enum RookieType:int
{
	FIRST_BATTLE = 1,
	THROUGH_BALL = 2,
	BOSS = 3,
	BUFF = 4,
	OFFSKILL = 5,
	BOSSDIE = 6,
    FIRST_HITPLAYER = 7,
    LOGIC_BEGIN = 100,
    LOGIC_1 = 101,
    LOGIC_2 = 102,
    LOGIC_3 = 201,
    LOGIC_4 = 202,
    LOGIC_5 = 203,
    LOGIC_6 = 204,
    LOGIC_7 = 205,
    LOGIC_8 = 301,
    LOGIC_9 = 401,
    LOGIC_10 = 402,
    LOGIC_11 = 403,
}
public class Rookie : Singleton<Rookie>
{
	RookieType m_eType;
	object m_param;
    MB.LogicRookieNode[] mNodes = null;
    int mIndex = 0;
    int mLogicID = -1;
    int mLogicSubID = -1;

    public bool DoBattle()
    {
        // Tries types 1 to 7 in order and opens only the first that passes; BOSSDIE and
        // FIRST_HITPLAYER fall to the default branch of Check, so only a call with bCheck false
        // can open them.
        for (int i = 1; i < 8; i++ )
            if(DoBattleRookie((RookieType)i, null, true))
                return true;
         return false;
    }

    bool Check(RookieType type)
	{
		switch(type)
		{
		case RookieType.FIRST_BATTLE:
			break;
		case RookieType.THROUGH_BALL:
			if(!MBGame.Instance().CurActivePlayer.IsThroughBall())
				return false;
			break;
		case RookieType.BOSS:
			if(MBGame.Instance().GetBoss() == null)
				return false;
			break;
		case RookieType.BUFF:
			if(!Singleton<MBBuffMgr>.Instance.HasBuff())
				return false;
			break;
		case RookieType.OFFSKILL:
			if(!MBGame.Instance().CurActivePlayer.IsOffSkillAvailable())
				return false;
			break;
		default:
			return false;
		}
		return true;
	}
	public bool DoBattleRookie(RookieType type, object param, bool bCheck)
	{
        // Prompts only open when the map id is 1.
        if (MBGame.Instance().idMap != 1)
            return false;

		if(bCheck && !Check(type))
			return false;

		MB.BattleRookieAttr attr = Singleton<MB.MBCfg>.Instance.GetBattleRookie((int)type);
		if(attr==null)
			return false;

		int bTried=0;
		// A stored non-zero flag means the prompt was already confirmed; a missing or non-numeric
		// value lets it open.
		if(int.TryParse(DataMgr.Instance().GetString("rookie", (int)type, "type"), out bTried) && bTried!=0)
			return false;

		m_eType = type;
		m_param = param;
		UIImgRookie.Instance.OnOpen(attr);
		MBGame.Pause();
		return true;
	}
	public void OnRookieOK()
	{
		// Types from LOGIC_BEGIN on belong to the step-by-step flow and move to the next node.
		if(m_eType>=RookieType.LOGIC_BEGIN)
		{
			Click();
		}
		else
		{
			DataMgr.Instance().SetLocalData("rookie", (int)m_eType, "type", "1");
			DataMgr.Instance().SaveLocalData("rookie");
			MBGame.Resume();
			if(m_eType==RookieType.BOSSDIE)
			{
				MBGame.Instance().Win();
			}
            else if (m_eType == RookieType.FIRST_HITPLAYER)
            {
                {
                    // m_param must hold the MyRaycastHit2D passed to DoBattleRookie; the player
                    // hit is replayed with it after the prompt.
                    MBGame.Instance().CurActivePlayer.OnTriggerEnterPlayer((MB.MyRaycastHit2D)m_param);
                }
            }
		}
	}
	void LogicOpen(int id, int subID)
    {
        mLogicID = id;
        mLogicSubID = subID;
        mNodes = NGUITools.ToArray<MB.LogicRookieNode>(Singleton<MB.MBCfg>.Instance.GetLogicRookie(id, subID));
        // An id and sub pair without nodes closes the logic panel and ends the guide.
        if (mNodes == null || mNodes.Length <= 0)
        {
            UILogicRookie.Instance.OnClose();
            return;
        }

        mIndex = 0;
        // Setting LOGIC_BEGIN makes OnRookieOK advance nodes instead of saving a battle flag.
        m_eType = RookieType.LOGIC_BEGIN;
        UpdateUI();
	}
    public void RookieSave()
    {
        OnLogicRookieOK();
    }
    void ToNextTurn()
    {
        OnLogicRookieOK();

        // E.g. id 2 finishing sub 1 saves key 201 and then loads sub 2.
        mLogicSubID++;
        LogicOpen(mLogicID, mLogicSubID);
    }
	void UpdateUI()
	{
		if(mNodes==null)
			return;
		// Past the last node both panels close and the next sub id loads, which repeats until a
		// pair has no nodes.
		if(mIndex>=mNodes.Length)
		{
            if (UIRookieHelp.Instance != null) UIRookieHelp.Instance.Close();
            if (UILogicRookie.Instance != null)
            {
                UILogicRookie.Instance.OnClose();
            }
			ToNextTurn();
			return;
		}

		if(!string.IsNullOrEmpty(mNodes[mIndex].pic))
		{
			MB.BattleRookieAttr attr = new MB.BattleRookieAttr();
			attr.desc = mNodes[mIndex].desc;
			attr.pic = mNodes[mIndex].pic;
			attr.title = mNodes[mIndex].title;
			attr.type = (int)RookieType.LOGIC_BEGIN;
			UIImgRookie.Instance.OnOpen(attr);
            if (UIRookieHelp.Instance != null) UIRookieHelp.Instance.Close();
            if (UILogicRookie.Instance != null)
            {
                UILogicRookie.Instance.OnClose();
            }        
		}else if(!string.IsNullOrEmpty(mNodes[mIndex].helpdesc))
		{
			UIRookieHelp.OnOpen(mNodes[mIndex]);
		}
        else
        {
            UILogicRookie.Instance.Open(mNodes[mIndex]);
        }
	}
	void Click()
	{
		mIndex++;
		UpdateUI();
	}

    public void OnLogicRookieOK()
    {
        DataMgr.Instance().SetLocalData("rookie", mLogicID * 100 + mLogicSubID, "type", "1");
        DataMgr.Instance().SaveLocalData("rookie");
    }
    public bool TestRookie(int nType, int nSub, int lv)
    {
        int bTried = 0;
        // Returns true when the level reaches the configured max, the pair is already saved, it
        // has no config, or a guide is running and this id's configured type is non-zero;
        // otherwise false.
        if (lv >= Singleton<MB.MBCfg>.Instance.GetLogicRookieMaxlv(nType))
            return true;
        string key = DataMgr.Instance().GetString("rookie", nType * 100 + nSub, "type");
        if (int.TryParse(key, out bTried) && bTried != 0)
            return true;
        if (Singleton<MB.MBCfg>.Instance.GetLogicRookie(nType, nSub) == null)
            return true;
        if (IsGuidingNow())
        {
            int type = Singleton<MB.MBCfg>.Instance.GetLogicRookieType(nType);
            if (type != 0) return true;//如果当前新手类型为战斗，那么就不用了
        }
        
        return false;
    }
    public MB.LogicRookieNode GetNextNode()
    {
        int next = mIndex + 1;
        // Reads mNodes as loaded by LogicOpen; returns null when the current node is the last.
        if (next >= mNodes.Length)
            return null;

        return mNodes[next];
    }
    public bool IsGuidingNow()
    {
        // Reloads config for the current pair; before any LogicOpen both ids are -1.
        MB.LogicRookieNode[] nodes = NGUITools.ToArray<MB.LogicRookieNode>(Singleton<MB.MBCfg>.Instance.GetLogicRookie(mLogicID, mLogicSubID));
        if (nodes != null && nodes.Length > 0) return true;
        return false;
    }
    public static void SaveRookie()
    {
        Instance.RookieSave();
    }
    public static void OnClick()
    {
        Instance.Click();
    }
    public static void OpenLogic(int id, int nSub)
    {
        Instance.LogicOpen(id, nSub);
    }
    public static bool Test(int id, int nSub, int lv)
    {
        return Instance.TestRookie(id, nSub, lv);
    }
}
