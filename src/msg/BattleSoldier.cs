namespace msg
{
    /// <summary>
    /// A player of the battle: the user, the values added to the ball's base and the name shown.
    /// </summary>
    public class BattleSoldier
    {
        public long iduser;
        public int nLuckValue;
        public int nLifeValue;
        public int nAttackValue;
        public int nSpeedValue;
        public string strName;
    }
}
