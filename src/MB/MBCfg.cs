using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A skill row of the skill table. Fields are named after the columns (eOffType: offtype).
/// </summary>
public class SkillParam
{
    public string name;
    public string type;
    public string atlas;
    public string icon;
    public string prefix;
    public string prefab;
    public bool withdir;
    public bool randomRotate;
    public bool rotateAim;
    public float fRotate;
    public float fRotateInterval;
    public int nEmitNum;
    public int nTimes;
    public int attrType;
    public float fLinearSpeed;
    public float angularVelocity;
    public float value;
    public int damage;
    public OffExecuteType eOffType;
    public int cd;
    public int next;
    public int status;
}

/// <summary>
/// One skill of a monster: it fires when cd turns have been counted down.
/// </summary>
public class EmitParam
{
    public int idSkill;
    public int cd;
}

public class BallMapKey
{
    public string wall;
    public string mapbg;
}

/// <summary>
/// A row of the ball table.
/// </summary>
public class BallTypeData
{
    public string name;
    public int bouncetype;
    public string strBall;
    public string strBig;
    public float fDrag;
    public int[] idFriendSkill;
    public int[] idOffSkill;
    public int hp;
    public int attack;
    public float speed;
    public int race;
    public int attrType;
}

/// <summary>
/// A ball type (idType = ball id * 1000 + level) as its battle reads it.
/// </summary>
public class BallCfgData
{
    public BallTypeData typeData;

    public int GetAttrType()
    {
        return typeData.attrType;
    }
}

public class MonsterCfg
{
    public string name;
    public int hp;
    public int attack;
    public float radius;
    public bool hasWeak;
    public float weakAngle;
    public bool isBoss;
    public int race;
    public int attrType;
    public List<EmitParam> skills;
}

/// <summary>
/// One entry of a stage: kind is "monster" (id is the monster id) or a field object type
/// (blackhole, gravity, mine, damagewall; id 0).
/// </summary>
public class MapObj
{
    public string kind;
    public int id;
    public Vector3 cellPos;
}

public class MapCfg
{
    public int dropRate;
    public int dropRate1;
    public int[] buffRate;
    public int[] buffRate1;
    public List<List<MapObj>> stages;
}

namespace MB
{
    /// <summary>
    /// A first-time battle tutorial (battlerookie table, id = RookieType 1..7), or a picture step of
    /// the guide (type 100).
    /// </summary>
    public class BattleRookieAttr
    {
        public int type;
        public string title;
        public string desc;
        public string pic;
    }

    /// <summary>
    /// A node of the step-by-step guide (logicrookie table). A node with pic is a picture step, else
    /// one with helpdesc is typed help (type 1: a click goes on to the next node), else a pointer on
    /// the control ctrl (under parent, or item gridIndex of the grid ctrl when isGrid) whose click
    /// runs lua (or the control's own Lua); bAutoClick goes on to the next node after the click.
    /// </summary>
    public class LogicRookieNode
    {
        public int type;
        public string title;
        public string desc;
        public string pic;
        public string helpdesc;
        public string info;
        public string ctrl;
        public string parent;
        public string lua;
        public bool isGrid;
        public int gridIndex;
        public bool bAutoClick;
    }

    /// <summary>
    /// Typed rows of the config tables, read once each.
    /// </summary>
    public class MBCfg
    {
        // Share of the speed a ball loses on a bounce, on passing through a monster and on
        // entering a gravity zone.
        public static float refMinus = 0.1f;
        public static float ThroughMinus = 0.2f;
        public static float gravityMinus = 0.03f;

        Dictionary<int, SkillParam> m_Skills = new Dictionary<int, SkillParam>();
        Dictionary<int, BallTypeData> m_BallTypes = new Dictionary<int, BallTypeData>();
        Dictionary<int, MonsterCfg> m_Monsters = new Dictionary<int, MonsterCfg>();
        Dictionary<int, MapCfg> m_Maps = new Dictionary<int, MapCfg>();
        Dictionary<int, List<LogicRookieNode>> m_LogicRookies = new Dictionary<int, List<LogicRookieNode>>();

        /// <summary>
        /// null when the skill table has no such row.
        /// </summary>
        public SkillParam GetSkillData(int id)
        {
            SkillParam data;
            if (m_Skills.TryGetValue(id, out data))
                return data;
            if (HasRow("skill", id))
            {
                data = new SkillParam();
                data.name = Str("skill", id, "name");
                data.type = Str("skill", id, "type");
                data.atlas = Str("skill", id, "atlas");
                data.icon = Str("skill", id, "icon");
                data.prefix = Str("skill", id, "prefix");
                data.prefab = Str("skill", id, "prefab");
                data.withdir = Int("skill", id, "withdir") != 0;
                data.randomRotate = Int("skill", id, "randomRotate") != 0;
                data.rotateAim = Int("skill", id, "rotateAim") != 0;
                data.fRotate = Float("skill", id, "fRotate");
                data.fRotateInterval = Float("skill", id, "fRotateInterval");
                data.nEmitNum = Int("skill", id, "nEmitNum");
                data.nTimes = Int("skill", id, "nTimes");
                data.attrType = Int("skill", id, "attrType");
                data.fLinearSpeed = Float("skill", id, "fLinearSpeed");
                data.angularVelocity = Float("skill", id, "angularVelocity");
                data.value = Float("skill", id, "value");
                data.damage = Int("skill", id, "damage");
                string offType = Str("skill", id, "offtype");
                data.eOffType = offType.Length == 0 ? OffExecuteType.NONE : (OffExecuteType)Enum.Parse(typeof(OffExecuteType), offType);
                data.cd = Int("skill", id, "cd");
                data.next = Int("skill", id, "next");
                data.status = Int("skill", id, "status");
            }
            m_Skills[id] = data;
            return data;
        }

        public BallMapKey GetMapKey(int idMap)
        {
            BallMapKey key = new BallMapKey();
            key.wall = Str("map", idMap, "wall");
            key.mapbg = Str("map", idMap, "mapbg");
            return key;
        }

        /// <summary>
        /// null when the ball table has no row idType / 1000.
        /// </summary>
        public BallCfgData GetBallCfg(int idType)
        {
            BallTypeData typeData = GetBallType(idType / 1000);
            if (typeData == null)
                return null;
            BallCfgData data = new BallCfgData();
            data.typeData = typeData;
            return data;
        }

        /// <summary>
        /// null when the monster table has no such row.
        /// </summary>
        public MonsterCfg GetMonster(int id)
        {
            MonsterCfg data;
            if (m_Monsters.TryGetValue(id, out data))
                return data;
            if (HasRow("monster", id))
            {
                data = new MonsterCfg();
                data.name = Str("monster", id, "name");
                data.hp = Int("monster", id, "hp");
                data.attack = Int("monster", id, "attack");
                data.radius = Float("monster", id, "radius");
                data.hasWeak = Int("monster", id, "weak") == 1;
                data.weakAngle = Float("monster", id, "weakangle");
                data.isBoss = Int("monster", id, "boss") == 1;
                data.race = Int("monster", id, "race");
                data.attrType = Int("monster", id, "attrtype");
                data.skills = new List<EmitParam>();
                foreach (string pair in List("monster", id, "skills"))
                {
                    string[] parts = pair.Split(':');
                    EmitParam emit = new EmitParam();
                    emit.idSkill = int.Parse(parts[0]);
                    emit.cd = int.Parse(parts[1]);
                    data.skills.Add(emit);
                }
            }
            m_Monsters[id] = data;
            return data;
        }

        /// <summary>
        /// null when the map table has no such row. A stage entry is "monsterId@x,y" or
        /// "obj:type@x,y" (x, y in cells).
        /// </summary>
        public MapCfg GetMap(int idMap)
        {
            MapCfg data;
            if (m_Maps.TryGetValue(idMap, out data))
                return data;
            if (HasRow("map", idMap))
            {
                data = new MapCfg();
                data.dropRate = Int("map", idMap, "droprate");
                data.dropRate1 = Int("map", idMap, "droprate1");
                data.buffRate = Ints("map", idMap, "buffrate");
                data.buffRate1 = Ints("map", idMap, "buffrate1");
                data.stages = new List<List<MapObj>>();
                int count = Int("map", idMap, "stages");
                for (int i = 1; i <= count; ++i)
                {
                    List<MapObj> stage = new List<MapObj>();
                    foreach (string entry in List("map", idMap, "stage" + i))
                    {
                        string[] parts = entry.Split('@');
                        string[] xy = parts[1].Split(',');
                        MapObj obj = new MapObj();
                        if (parts[0].StartsWith("obj:"))
                        {
                            obj.kind = parts[0].Substring(4);
                        }
                        else
                        {
                            obj.kind = "monster";
                            obj.id = int.Parse(parts[0]);
                        }
                        obj.cellPos = new Vector3(ParseFloat(xy[0]), ParseFloat(xy[1]), 0.0f);
                        stage.Add(obj);
                    }
                    data.stages.Add(stage);
                }
            }
            m_Maps[idMap] = data;
            return data;
        }

        /// <summary>
        /// null when the battlerookie table has no row for this RookieType.
        /// </summary>
        public BattleRookieAttr GetBattleRookie(int type)
        {
            if (!HasRow("battlerookie", type))
                return null;
            BattleRookieAttr attr = new BattleRookieAttr();
            attr.type = type;
            attr.title = Str("battlerookie", type, "title");
            attr.desc = Str("battlerookie", type, "desc");
            attr.pic = Str("battlerookie", type, "pic");
            return attr;
        }

        /// <summary>
        /// The nodes of guide id, sub-step subID, in order: logicrookie rows
        /// id * 10000 + subID * 100 + node, node counted from 1. null when there is none.
        /// </summary>
        public List<LogicRookieNode> GetLogicRookie(int id, int subID)
        {
            int first = id * 10000 + subID * 100 + 1;
            List<LogicRookieNode> nodes;
            if (m_LogicRookies.TryGetValue(first, out nodes))
                return nodes;
            for (int row = first; HasRow("logicrookie", row); ++row)
            {
                if (nodes == null)
                {
                    nodes = new List<LogicRookieNode>();
                }
                LogicRookieNode node = new LogicRookieNode();
                node.type = Int("logicrookie", row, "type");
                node.title = Str("logicrookie", row, "title");
                node.desc = Str("logicrookie", row, "desc");
                node.pic = Str("logicrookie", row, "pic");
                node.helpdesc = Str("logicrookie", row, "helpdesc");
                node.info = Str("logicrookie", row, "info");
                node.ctrl = Str("logicrookie", row, "ctrl");
                node.parent = Str("logicrookie", row, "parent");
                node.lua = Str("logicrookie", row, "lua");
                node.isGrid = Int("logicrookie", row, "isgrid") != 0;
                node.gridIndex = Int("logicrookie", row, "gridindex");
                node.bAutoClick = Int("logicrookie", row, "autoclick") != 0;
                nodes.Add(node);
            }
            m_LogicRookies[first] = nodes;
            return nodes;
        }

        /// <summary>
        /// The player level from which guide type no longer runs (logicguide table; 0 when the
        /// guide is not there, so it never runs).
        /// </summary>
        public int GetLogicRookieMaxlv(int type)
        {
            return Int("logicguide", type, "maxlv");
        }

        /// <summary>
        /// The kind of guide type (logicguide table): 0 may start while another guide runs, 1 (a
        /// battle guide) may not.
        /// </summary>
        public int GetLogicRookieType(int type)
        {
            return Int("logicguide", type, "type");
        }

        BallTypeData GetBallType(int id)
        {
            BallTypeData data;
            if (m_BallTypes.TryGetValue(id, out data))
                return data;
            if (HasRow("ball", id))
            {
                data = new BallTypeData();
                data.name = Str("ball", id, "name");
                data.bouncetype = Int("ball", id, "bouncetype");
                data.strBall = Str("ball", id, "strBall");
                data.strBig = Str("ball", id, "strBig");
                data.fDrag = Float("ball", id, "drag");
                data.idFriendSkill = Ints("ball", id, "friendskill");
                data.idOffSkill = Ints("ball", id, "offskill");
                data.hp = Int("ball", id, "hp");
                data.attack = Int("ball", id, "attack");
                data.speed = Float("ball", id, "speed");
                data.race = Int("ball", id, "race");
                data.attrType = Int("ball", id, "attrtype");
            }
            m_BallTypes[id] = data;
            return data;
        }

        static bool HasRow(string table, int id)
        {
            return Str(table, id, "id").Length > 0;
        }

        static string Str(string table, int id, string column)
        {
            return DataMgr.Instance().GetString(table, id, column);
        }

        // An empty cell is 0.
        static int Int(string table, int id, string column)
        {
            string s = Str(table, id, column);
            return s.Length == 0 ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
        }

        static float Float(string table, int id, string column)
        {
            string s = Str(table, id, column);
            return s.Length == 0 ? 0.0f : ParseFloat(s);
        }

        static float ParseFloat(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // A ';'-separated cell; empty entries are left out.
        static string[] List(string table, int id, string column)
        {
            return Str(table, id, column).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static int[] Ints(string table, int id, string column)
        {
            string[] items = List(table, id, column);
            int[] values = new int[items.Length];
            for (int i = 0; i < items.Length; ++i)
            {
                values[i] = int.Parse(items[i], CultureInfo.InvariantCulture);
            }
            return values;
        }
    }
}
