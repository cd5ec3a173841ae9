using UnityEngine;
using System.Collections.Generic;

namespace MB
{
    /// <summary>
    /// One skill of a ball, made from a skill table row by its type (Ray, Screw, Revive,
    /// ThoughMissile). A monster skill counts down NextEmitNum turns and fires; a friend skill fires
    /// when its ball is struck; an offensive skill fires on its trigger (OffExecuteType) during its
    /// ball's shot, its BEGIN stage playing the cut-in before the launch, and may run a next skill
    /// after the ball stops. Firing makes bullets, which the skill runs each frame until they end.
    /// </summary>
    public class MBSkill
    {
        // Seconds a skill counts as firing after it fires, besides its bullets in flight.
        public const float FIRE_TIME = 0.5f;

        public SkillParam m_skillParam;
        protected Ballbase m_Owner;
        protected bool m_bSynced = true;
        public int NextEmitNum;

        int m_nIndex;
        int m_nEmitCD;
        float m_fFireEnd;
        // Offensive skill: fired this shot, next step called, BEGIN stage (0 none, 1 cut-in).
        bool m_bStart;
        bool m_bNextCalled;
        int m_nBeginStage;
        MBSkill m_Next;
        List<MBBullet> m_Bullets = new List<MBBullet>();
        // Names of what the skill hit (or revived) since the turn line last read them.
        List<string> m_Hits = new List<string>();

        protected Vector3 PosEmit
        {
            get { return m_Owner.myTrans.position; }
        }

        protected Vector3 CellPosEmit
        {
            get { return m_Owner.CellPos; }
        }

        /// <summary>
        /// A monster skill: it fires after param.cd turns and again every param.cd turns.
        /// </summary>
        public static MBSkill CreateNew(Ballbase owner, EmitParam param, int index)
        {
            MBSkill skill = CreateNew(owner, Singleton<MBCfg>.Instance.GetSkillData(param.idSkill));
            if (skill == null)
            {
                return null;
            }
            skill.m_nIndex = index;
            skill.m_nEmitCD = param.cd;
            skill.NextEmitNum = param.cd;
            return skill;
        }

        /// <summary>
        /// null for no row or a type with no class.
        /// </summary>
        public static MBSkill CreateNew(Ballbase owner, SkillParam param)
        {
            if (param == null)
            {
                return null;
            }
            MBSkill skill = null;
            switch (param.type)
            {
                case "Ray":
                    skill = new MBSkillRay();
                    break;
                case "Screw":
                    skill = new MBSkillScrew();
                    break;
                case "Revive":
                    skill = new MBSkillRevive();
                    break;
                case "ThoughMissile":
                    skill = new MBSkillThoughMissile();
                    break;
            }
            if (skill == null)
            {
                return null;
            }
            skill.m_Owner = owner;
            skill.m_skillParam = param;
            return skill;
        }

        protected Ballbase GetOwner()
        {
            return m_Owner;
        }

        public int GetIndex()
        {
            return m_nIndex;
        }

        public void Destroy()
        {
            for (int i = m_Bullets.Count - 1; i >= 0; --i)
            {
                if (m_Bullets[i])
                {
                    Object.Destroy(m_Bullets[i].gameObject);
                }
            }
            m_Bullets.Clear();
            if (m_Next != null)
            {
                m_Next.Destroy();
            }
        }

        /// <summary>
        /// Shows or hides the skill's countdown over a monster: there is no art to show.
        /// </summary>
        public void Show(bool bShow)
        {
        }

        /// <summary>
        /// The start of the owner's turn: an offensive skill has not fired in the coming shot yet.
        /// </summary>
        public void ToMyTurn()
        {
            m_bStart = false;
            m_bNextCalled = false;
        }

        /// <summary>
        /// Fires the skill; its status (skill table "status", a status table id) goes onto the
        /// owner. The turn line lists it with what it hits.
        /// </summary>
        public void Fire(float fTime)
        {
            m_bStart = true;
            m_fFireEnd = fTime + GetFireTime();
            if (m_skillParam.status > 0)
            {
                MBStatusModule.AttachStatus(m_Owner, m_skillParam.status);
            }
            MBGame.Instance().OnSkillFire(this);
            System.Collections.ArrayList dead = MBGame.Instance().GetAllCanBeReviveMonsters();
            Execute();
            foreach (Ballbase ball in dead)
            {
                if (!ball.IsDead())
                {
                    OnHit(ball);
                }
            }
        }

        public void OnHit(Ballbase target)
        {
            if (!m_Hits.Contains(target.CfgData.typeData.name))
            {
                m_Hits.Add(target.CfgData.typeData.name);
            }
        }

        /// <summary>
        /// "name>hit,hit" ("-" for none) for the turn line; the hits start again.
        /// </summary>
        public string TakeLogText()
        {
            string text = m_skillParam.name + ">" + (m_Hits.Count > 0 ? string.Join(",", m_Hits) : "-");
            m_Hits.Clear();
            return text;
        }

        public float GetFireTime()
        {
            return FIRE_TIME;
        }

        /// <summary>
        /// After a monster skill fired its countdown starts again.
        /// </summary>
        public void ToNextTurn()
        {
            NextEmitNum = m_nEmitCD;
        }

        /// <summary>
        /// True when the coming monsters' turn counts this skill down to 0.
        /// </summary>
        public bool IsNextturnEmit()
        {
            return NextEmitNum <= 1;
        }

        public bool IsSynced()
        {
            return m_bSynced;
        }

        /// <summary>
        /// An offensive skill stage. BEGIN comes twice in a shot with the skill armed: from
        /// PlayerBall.BeginFight, which starts the cut-in (PlayerBall.PlayOffensiveSkill) while the
        /// ball waits, and from the cut-in's end, which launches the ball. The skill fires when the
        /// stage is its own trigger; FIRSTHIT_MONSTER_STOP fires at the first monster met and stops
        /// the ball there.
        /// </summary>
        public void Execute(OffExecuteType type)
        {
            if (type == OffExecuteType.BEGIN)
            {
                PlayerBall player = m_Owner as PlayerBall;
                if (m_nBeginStage == 0)
                {
                    m_nBeginStage = 1;
                    m_bStart = false;
                    m_bNextCalled = false;
                    player.isCoroutineIng = true;
                    player.StartCoroutine("PlayOffensiveSkill");
                    return;
                }
                m_nBeginStage = 0;
                player.Shoot();
                player.lastNormalVelocity = player.velocity.normalized;
                player.CalcWakeUpTrigger();
            }
            bool bStop = m_skillParam.eOffType == OffExecuteType.FIRSTHIT_MONSTER_STOP && type == OffExecuteType.FIRSTMEET_MONSTER;
            if (bStop)
            {
                m_Owner.velocity = Vector3.zero;
            }
            if (type == m_skillParam.eOffType || bStop)
            {
                Fire(MBGame.CurTime);
            }
        }

        public int GetCD()
        {
            return m_skillParam.cd;
        }

        public bool HasNext()
        {
            return m_skillParam.next > 0;
        }

        public bool IsStart()
        {
            return m_bStart;
        }

        public bool IsNextSkillCalled()
        {
            return m_bNextCalled;
        }

        /// <summary>
        /// Fires the next skill (skill table "next") if this one fired in the shot; either way the
        /// step counts as done.
        /// </summary>
        public void DoNext()
        {
            if (m_bStart)
            {
                m_Next = CreateNew(m_Owner, Singleton<MBCfg>.Instance.GetSkillData(m_skillParam.next));
                if (m_Next != null)
                {
                    m_Next.Fire(MBGame.CurTime);
                }
            }
            m_bStart = true;
            m_bNextCalled = true;
        }

        public bool IsFireIng(float curTime)
        {
            if (curTime < m_fFireEnd || m_Bullets.Count > 0)
            {
                return true;
            }
            return m_Next != null && m_Next.IsFireIng(curTime);
        }

        /// <summary>
        /// Moves the bullets one frame.
        /// </summary>
        public void Run(float fTime)
        {
            for (int i = m_Bullets.Count - 1; i >= 0; --i)
            {
                if (i >= m_Bullets.Count)
                {
                    continue;
                }
                MBBullet bullet = m_Bullets[i];
                if (!bullet)
                {
                    m_Bullets.RemoveAt(i);
                    continue;
                }
                bullet.Run(MBGame.FrameDelta);
            }
            if (m_Next != null)
            {
                m_Next.Run(fTime);
            }
        }

        public void AddBullet(MBBullet bullet)
        {
            m_Bullets.Add(bullet);
        }

        public void RemoveBullet(MBBullet bullet)
        {
            m_Bullets.Remove(bullet);
        }

        protected string GetAttTypeName()
        {
            return (m_skillParam.attrType != -1 ? m_skillParam.attrType : m_Owner.attrType).ToString();
        }

        protected GameObject InstantiatePrefab(string strAsset, string strPrefab, GameObject parent, GameObject prefab, Vector3 pos)
        {
            GameObject copy = prefab != null ? Object.Instantiate(prefab) as GameObject : new GameObject(strPrefab);
            copy.name = strPrefab;
            copy.transform.parent = parent.transform;
            copy.transform.position = pos;
            copy.SetActive(true);
            return copy;
        }

        public virtual void SavePreBornInfo(int[] param)
        {
            m_bSynced = true;
        }

        public virtual void PreBorn()
        {
        }

        public virtual void ResetSyncFlag()
        {
            m_bSynced = true;
        }

        public virtual string GetSpriteName()
        {
            return m_skillParam.icon;
        }

        public virtual string GetPrefabName()
        {
            return m_skillParam.prefab;
        }

        /// <summary>
        /// One repetition (nTimes) of the skill.
        /// </summary>
        protected virtual void Execute(string strAsset, string strPrefab, GameObject prefab, int nTimes)
        {
        }

        /// <summary>
        /// Fires every repetition of the skill with its prefab from the effect bundle.
        /// </summary>
        protected virtual void Execute()
        {
            GameObject prefab = WWWLoader.Instance().GetResource<GameObject>("effect", GetPrefabName());
            for (int i = 0; i < m_skillParam.nTimes; ++i)
            {
                Execute("effect", GetPrefabName(), prefab, i);
            }
        }
    }
}
