/*
 * Keeps each map's replay steps in memory, grouped by map id, and writes them out as XML on
 * request. Calls to SaveReplayNode append steps in the order they are made, SaveXml writes the
 * current list, and Clear drops one map's steps or all of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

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
/// Each map's recorded steps; SaveXml writes a map's as XML to the user's data folder.
/// </summary>
class MBReplay : Singleton<MBReplay>
{
	/// <summary>
	/// Each list holds ReplayData items in the order they were added. A map's list is created the
	/// first time a step is saved for it.
	/// </summary>
	Dictionary<int, ArrayList> mReplays = new Dictionary<int, ArrayList>();

	public void SaveReplayNode(int idMap, ReplayData node)
	{
		if (!mReplays.ContainsKey(idMap))
			mReplays[idMap] = new ArrayList();
		mReplays[idMap].Add(node);
	}

	public void SaveXml(int idMap)
	{
		XElement xml = new XElement("replay");
		// An unknown map id yields an empty replay element, and the file is still written.
		foreach (ReplayData node in mReplays.ContainsKey(idMap) ? mReplays[idMap] : new ArrayList())
			xml.Add(new XElement("node", new XAttribute("nRound", node.nRound), new XAttribute("nSubRound", node.nSubRound),
				new XAttribute("eActionType", node.eActionType), new XAttribute("nData1", node.nData1),
				new XAttribute("nData2", node.nData2), new XAttribute("strData1", node.strData1)));
		// This creates the folder if it is missing, so Save can succeed on a first run. For map 7
		// the file is replay7.xml, and each call overwrites it.
		System.IO.Directory.CreateDirectory(DataMgr.DataFolder);
		xml.Save(System.IO.Path.Combine(DataMgr.DataFolder, "replay" + idMap + ".xml"));
	}

	public void Clear(int idMap)
	{
		mReplays.Remove(idMap);
	}

	public void Clear()
	{
		mReplays.Clear();
	}
}
}
