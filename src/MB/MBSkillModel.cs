/*
 * Manages one ball's skills in three groups: monster emit skills driven by per-turn countdowns,
 * friend skills fired together, and a single off skill stepped through its own calls. Each turn,
 * ToMyTurn lowers the countdowns, and a skill whose NextEmitNum is at or below zero counts as
 * ready. MonsterFire, GetMonsterFireTime and MonsterCoolDown then act on that same ready set, in
 * that order. Before a turn, ResetSyncFlag, PreBorn, SavePreBorn and IsMonsterSynced pass
 * pre-rolled parameters to the skills due next turn, matched by their list index. Run and
 * IsFireIng forward per-frame updates and busy checks to every group.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MB;
using msg;

namespace MB
{
    public class MBSkillModel
    {
        /// <summary>
        /// Set by Init, which must run before any Init*Skill or AddMonsterSkill call, because those
        /// pass this owner into MBSkill.CreateNew.
        /// </summary>
        Ballbase mOwner;
        /// <summary>
        /// Holds at most one skill. The off-skill accessors below dereference it without a null
        /// check, so callers need InitOffSkill to have produced a skill first.
        /// </summary>
        MBSkill m_OffSkill = null;
        /// <summary>
        /// A skill's position in this list is also its sync index: AddMonsterSkill passes the
        /// current Count to CreateNew, and SavePreBorn matches on GetIndex.
        /// </summary>
        List<MBSkill> m_MonsterEmitList = new List<MBSkill>();
        List<MBSkill> m_FriendList = new List<MBSkill>();
        public MBSkillModel()
        {
        }
        public Ballbase GetOwner()
        {
            return mOwner;
        }
        public void Init(Ballbase owner)
        {
            mOwner = owner;
        }
		//skill
        public void InitMonsterSkill(List<EmitParam> skills)
        {
			// A null list leaves any existing monster skills in place.
			if(null == skills)
				return ;
            for (int i = 0; i < skills.Count; ++i)
            {
                AddMonsterSkill(skills[i]);
            }
        }

        /// <summary>
        /// Destroys and clears every group, so the model is empty afterwards and the Init*Skill
        /// methods can fill it again.
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null)
                {
                    skill.Destroy();
                }
            }
            m_MonsterEmitList.Clear();

            for (int i = 0; i < m_FriendList.Count; ++i)
            {
                MBSkill skill = m_FriendList[i];
                if (skill != null)
                {
                    skill.Destroy();
                }
            }
            m_FriendList.Clear();

            if (m_OffSkill != null)
                m_OffSkill.Destroy();
            m_OffSkill = null;
        }

        /// <summary>
        /// Only the monster emit skills are shown or hidden; friend and off skills are not touched.
        /// </summary>
        public void Show(bool bShow)
        {
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null)
                {
                    skill.Show(bShow);
                }
            }
        }
        /// <summary>
        /// The index is the list size before the add, so the first skill gets 0 and the third gets
        /// 2. If CreateNew yields null, nothing is added and the next skill receives the same
        /// index. The method returns true in both cases.
        /// </summary>
        public bool AddMonsterSkill(EmitParam param)
        {
            MBSkill newSkill = MBSkill.CreateNew(mOwner,param, m_MonsterEmitList.Count);
            if (newSkill != null)
            {
                m_MonsterEmitList.Add(newSkill);
            }
            return true;
        }

        public void ToMyTurn()
        {
            // A stunned (MAKE_FAINT) monster skips the whole turn tick, so its countdowns stay frozen and its
            // off skill does not advance.
            if (GetOwner().IsMonster())
            {
                MBStatus status = GetOwner().GetStatusModule().GetStatus(STATUS_TYPE.MAKE_FAINT);
                if(status != null && status.IsValid())
                {
                    return;
                }

            }

            // A countdown of 2 becomes 1 this turn and 0 on the next, and at that point the owner
            // is set Active. Skills already at 0 or below are skipped until MonsterCoolDown calls
            // their ToNextTurn.
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null && skill.NextEmitNum > 0)
                {
                    skill.NextEmitNum--;
                    if (skill.NextEmitNum <= 0)
                    {
                        mOwner.Active = true;
                    }
                }
            }
            
            // The off skill advances once per turn, after the countdowns.
            if (m_OffSkill != null)
                m_OffSkill.ToMyTurn();
        }

        /// <summary>
        /// Fires only skills whose countdown has reached zero. GetMonsterFireTime and
        /// MonsterCoolDown use the same filter, so they act on the same skills as long as nothing
        /// changes NextEmitNum between the calls.
        /// </summary>
        public void MonsterFire(float fTime)
        {
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null && skill.NextEmitNum <= 0)
                {
                    skill.Fire(fTime);
                }
            }
        }

        /// <summary>
        /// Gives the longest fire time among ready skills, or 0 if none is ready. For example,
        /// ready skills taking 1.2 and 0.5 give 1.2.
        /// </summary>
        public float GetMonsterFireTime()
        {
            float ret = 0;
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null && skill.NextEmitNum <= 0)
                {
                    ret = Mathf.Max(ret, skill.GetFireTime());
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs after firing and calls ToNextTurn only on the skills that were ready.
        /// </summary>
        public void MonsterCoolDown()
        {
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null && skill.NextEmitNum <= 0)
                {
                    skill.ToNextTurn();
                }
            }
            
        }
        /// <summary>
        /// Every skill whose GetIndex equals idIndex receives the parameters. If no index matches,
        /// nothing is stored.
        /// </summary>
        public void SavePreBorn(int idIndex, int[] param)
        {
            if (m_MonsterEmitList.Count <= 0)
                return;
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {

                if (m_MonsterEmitList[i].GetIndex() == idIndex)
                {
                    m_MonsterEmitList[i].SavePreBornInfo(param);
                }

            }
        }

        /// <summary>
        /// True as soon as any skill reports that it emits next turn. An empty list gives false.
        /// </summary>
        public bool IsNeedToSync()
        {
            if (m_MonsterEmitList.Count <= 0)
                return false;
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null && skill.IsNextturnEmit())
                {
                    return true;
                }

            }

            return false;
        }
        /// <summary>
        /// Unlike IsNeedToSync, this does not stop at the first match. Every skill due next turn
        /// gets PreBorn, and the result says whether any did.
        /// </summary>
        public bool PreBorn()
        {
            if (m_MonsterEmitList.Count <= 0)
                return false;
            bool ret = false;
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null && skill.IsNextturnEmit())
                {
                    ret = true;
                    skill.PreBorn();
                }

            }
            return ret;
        }
        /// <summary>
        /// Each skill decides its own flag, so the result is always true. MBSkillRay, for example,
        /// stays unsynced only for random rotation in multiplayer.
        /// </summary>
        public bool ResetSyncFlag()
        {
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null)
                {
                    skill.ResetSyncFlag();
                }

            }
            return true;
        }
        /// <summary>
        /// An empty list counts as synced, and null entries are skipped.
        /// </summary>
        public bool IsMonsterSynced()
        {
            for (int i = 0; i < m_MonsterEmitList.Count; ++i)
            {
                MBSkill skill = m_MonsterEmitList[i];
                if (skill != null && !skill.IsSynced())
                {
                    return false;
                }

            }
            return true;
        }
        /// <summary>
        /// Clears first, so each call replaces the friend set. Ids of 0 and ids with no config
        /// entry are skipped.
        /// </summary>
        public void InitFriendSkill(int[] idSkill)
        {
            m_FriendList.Clear();
            if (idSkill == null)
                return;
            for (int i = 0; i < idSkill.Length; ++i)
            {
                if (idSkill[i] == 0)
                    continue;
                SkillParam data = Singleton<MBCfg>.Instance.GetSkillData(idSkill[i]);
                if (data == null)
                    continue;
                MBSkill newSkill = MBSkill.CreateNew(mOwner, data);
                if (newSkill != null)
                {
                    m_FriendList.Add(newSkill);
                }
            }
        }

        public void FriendSkillEmit(float fTime)
        {
            if (m_FriendList.Count <= 0)
                return;
            for (int i = 0; i < m_FriendList.Count; ++i)
            {
                m_FriendList[i].Fire(fTime);
            }
        }

        /// <summary>
        /// Each valid id overwrites m_OffSkill, so only the last valid id remains. A null array, or
        /// one with no valid id, keeps the current off skill.
        /// </summary>
        public void InitOffSkill(int[] idSkill)
        {
            if (idSkill == null)
                return;
            for (int i = 0; i < idSkill.Length; ++i)
            {
                if (idSkill[i] == 0)
                    continue;
                SkillParam data = Singleton<MBCfg>.Instance.GetSkillData(idSkill[i]);
                if (data == null)
                    continue;
                m_OffSkill = MBSkill.CreateNew(mOwner, data);
            }
        }

        public SkillParam GetOffSkillParam()
        {
            return m_OffSkill.m_skillParam;
        }

        public void OffSkillExecute(OffExecuteType type)
        {
            m_OffSkill.Execute(type);
        }

        public int GetOffCD()
        {
            return m_OffSkill.GetCD();
        }

        /// <summary>
        /// Ready to go on when the off skill has no further step, or when it has started and its
        /// next skill has already been called.
        /// </summary>
        public bool IsOffSkillNextStart()
        {
            if (!m_OffSkill.HasNext())
                return true;
            if (m_OffSkill.IsStart() && m_OffSkill.IsNextSkillCalled())
                return true;

            return false;
        }

        public void DoNextOff()
        {
            m_OffSkill.DoNext();
        }

        /// <summary>
        /// Every skill is tested against the same MBGame.CurTime.
        /// </summary>
        bool IsFireIng(List<MBSkill> skillModel)
        {
            for (int i = 0; i < skillModel.Count; ++i)
            {
                MBSkill skill = skillModel[i];
                if (skill != null && skill.IsFireIng(MBGame.CurTime))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks friend skills, then monster skills, then the off skill, and stops at the first
        /// one still firing.
        /// </summary>
        public bool IsFireIng()
        {
            if (IsFireIng(m_FriendList))
                return true;
            if (IsFireIng(m_MonsterEmitList))
                return true;
            if(m_OffSkill != null && m_OffSkill.IsFireIng(MBGame.CurTime))
                return true;

            return false;
        }

        void Run(List<MBSkill> skillModel, float fTime)
        {
            for (int i = 0; i < skillModel.Count; ++i)
            {
                MBSkill skill = skillModel[i];
                if (skill != null)
                {
                    skill.Run(fTime);
                }
            }
        }

        /// <summary>
        /// Per-frame update in the same group order that IsFireIng uses.
        /// </summary>
        public void Run(float fTime)
        {
            Run(m_FriendList, fTime);
            Run(m_MonsterEmitList, fTime);
            if(m_OffSkill != null)
                m_OffSkill.Run(fTime);
        }
    }
}
