using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MB
{
public class ReplayData
{
	public int nRound;
	public int nSubRound;
	public ReplayAction eActionType;
	public int nData1;
	public int nData2;
	public string strData1;

	public ReplayData(ReplayAction _nActionType, int _nRound, int _nSubRound, int _nData1, int _nData2, string _strData1)
	{
		nRound = _nRound;
		nSubRound = _nSubRound;
		eActionType = _nActionType;
		nData1 = _nData1;
		nData2 = _nData2;
		strData1 = _strData1;
	}

};

/// <summary>
/// All members are empty, so nothing is recorded.
/// </summary>
class MBReplay : Singleton<MBReplay>
{
	Dictionary<int, ArrayList> mReplays = new Dictionary<int, ArrayList>();

	public void SaveReplayNode(int idMap, ReplayData node)
	{
	}

	public void SaveXml(int idMap)
	{
	}

	public void Clear(int idMap)
	{
	}

	public void Clear()
	{
	}
}
}
