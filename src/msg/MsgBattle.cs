/*
 * Builds a battle message and sends it. One of the Create calls sets eSubType and appends ints to
 * listParam, then SendMsg stamps the sender id and queues the message with GameServer.Send. No
 * method clears listParam. Two Create calls on one instance therefore leave both sets of
 * parameters in the list, and the sub type is the one from the later call.
 */
using System.Collections.Generic;

namespace msg
{
    /// <summary>
    /// A battle message sent to the room: its sender, its sub type and its parameters in the order
    /// they were given.
    /// </summary>
    public class MsgBattle
    {
        public long idUser;
        public MSG_BATTLE_SUB_TYPE eSubType;
        public List<int> listParam = new List<int>();
        public float fCharged;

        public void CreateSyncMsg(int cmd, int id, int index)
        {
            eSubType = MSG_BATTLE_SUB_TYPE.SYNC;
            listParam.Add(id);
            listParam.Add(index);
        }

        public void AppendParam(int param)
        {
            listParam.Add(param);
        }

        public void CreateSubPlayer(int type, ushort rotateZ)
        {
            eSubType = (MSG_BATTLE_SUB_TYPE)type;
            listParam.Add(rotateZ);
        }

        /// <summary>
        /// The short overload runs first, so the list ends up as [rotateZ, bOffSkill]. fCharged is
        /// carried in its own field, not in listParam.
        /// </summary>
        public void CreateSubPlayer(int type, ushort rotateZ, byte bOffSkill, float fCharged)
        {
            CreateSubPlayer(type, rotateZ);
            listParam.Add(bOffSkill);
            this.fCharged = fCharged;
        }

        public void CreateSubAction(int type)
        {
            eSubType = (MSG_BATTLE_SUB_TYPE)type;
        }

        /// <summary>
        /// The four values are appended in the order bBorn, type, x, y, after any parameters
        /// already in the list.
        /// </summary>
        public void CreateSubBuff(int bBorn, int type, ushort x, ushort y)
        {
            eSubType = MSG_BATTLE_SUB_TYPE.BUFF;
            listParam.Add(bBorn);
            listParam.Add(type);
            listParam.Add(x);
            listParam.Add(y);
        }

        public void SendMsg()
        {
            // The sender id is read when the message is sent, and it overwrites any earlier idUser
            // value.
            idUser = HtttpManager.Instance().idUser;
            GameServer.Send(this);
        }
    }
}
