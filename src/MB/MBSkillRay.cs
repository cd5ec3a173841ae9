/*
 * Ray skill: each repetition spawns nEmitNum ray bullets, each turned fRotateInterval further than
 * the one before. The base angle is, in order of override, the fixed fRotate or a synced random
 * angle, then the direction to the nearest target when rotateAim is set, then the owner's last
 * movement direction when direction is requested. PreBorn rolls the random angle: in multiplayer
 * it is sent as a message, and in single player it is stored at once through SavePreBornInfo.
 * ResetSyncFlag marks the skill unsynced until that value arrives.
 */
using UnityEngine;
using MB;

namespace MB
{
    class MBSkillRay : MBSkill
    {
        /// <summary>
        /// Random base angle in whole degrees, 0 to 359 when set from PreBorn. It is used only when
        /// randomRotate is set.
        /// </summary>
        int m_param = 0;
        public override string GetSpriteName()
        {
            return m_skillParam.prefix + GetAttTypeName();
        }
        public override string GetPrefabName()
        {
            return m_skillParam.prefix + GetAttTypeName();
        }
        protected override void Execute(string strAsset, string strPrefab, GameObject prefab, int nTimes)
        {
            // This overload uses the movement direction only for player owners with withdir. The
            // parameterless Execute passes withdir regardless of owner.
            Execute(strAsset, strPrefab, prefab, nTimes, GetOwner().IsPlayer() && m_skillParam.withdir);
        }
        void Execute(string strAsset, string strPrefab, GameObject prefab, int nTimes, bool bWithDir)
        {
            SkillParam data = m_skillParam;

            float baseAngle = data.randomRotate ? m_param : data.fRotate;
			if (data.rotateAim)
            {
                Ballbase target = MBGame.GetTargetByNearestDis(this.GetOwner(), false);
                // Vector3.Angle is unsigned (0 to 180), so the angle is negated when the target is
                // below the emit point. A target 45 degrees below and to the right gives -45.
                baseAngle = Vector3.Angle(target.CellPos - CellPosEmit, Vector3.right);
                if (target.CellPos.y < CellPosEmit.y)
                {
                    baseAngle = -baseAngle;
                }
            }

            for (int i = 0; i < data.nEmitNum; ++i)
            {
                GameObject copy = InstantiatePrefab(strAsset, strPrefab, MBMap.EffectRoot, prefab, PosEmit);
				
                // Recomputed for each bullet from lastNormalVelocity, so it overrides both the
                // aimed and the configured angle.
                if (bWithDir)
                {
                   
                    Vector3 normalDir = GetOwner().lastNormalVelocity;
                    float angle = Vector2.Angle(Vector2.right, normalDir);
                    baseAngle = (normalDir.y < 0 ? -angle : angle);
                }
                // With a base of 30, an interval of 15 and three bullets, the rotations are 30, 45
                // and 60 degrees.
                copy.transform.localRotation = Quaternion.Euler(0, 0, baseAngle + i * data.fRotateInterval);
				
                MBBulletRay b = copy.AddMissingComponent<MBBulletRay>();
                // The ray bullet gets zero linear and angular velocity, so its direction comes
                // only from the rotation set above.
                b.Init(m_Owner, this,Vector3.zero, Vector3.zero, CellPosEmit);

            }
        }
        /// <summary>
        /// Loads the prefab once and repeats nTimes, passing each repetition index.
        /// </summary>
        protected override void Execute()
        {
            GameObject prefab = WWWLoader.Instance().GetResource<GameObject>("effect", GetPrefabName());
            for (int i = 0; i < m_skillParam.nTimes; ++i)
            {
                Execute("effect", GetPrefabName(), prefab, i,m_skillParam.withdir);
            }
        }

        /// <summary>
        /// Reads only param[0] and marks the skill synced.
        /// </summary>
        public override void SavePreBornInfo(int[] param)
        {
            m_bSynced = true;
            m_param = param[0];
        }

        public override void PreBorn()
        {
            // Without random rotation there is nothing to pre-roll.
            if (!m_skillParam.randomRotate)
                return;
            int angle = UnityEngine.Random.Range(0, 360);
            if (MBGame.Instance().IsMultiPlayer())
            {
                msg.MsgBattle battle = new msg.MsgBattle();
                // The message carries the owner id and this skill's index. m_param and the synced
                // flag change only when SavePreBornInfo is later called, which
                // MBSkillModel.SavePreBorn does for a matching index.
                battle.CreateSyncMsg((int)ClientCmdType.SYNC_MONSTER_SKILL_PARAM, m_Owner.id, GetIndex());
                battle.AppendParam(angle);


                battle.SendMsg();
            }
            else
            {
                SavePreBornInfo(new int[1] { angle });
            }
        }
        public override void ResetSyncFlag()
        {
            m_bSynced = true;
            // Only a random-rotation skill that emits next turn in multiplayer has to wait for a
            // value. All other cases count as synced at once.
            if (m_skillParam.randomRotate && IsNextturnEmit() && MBGame.Instance().IsMultiPlayer())
            {
                m_bSynced = false;
            }

        }
    }
}
