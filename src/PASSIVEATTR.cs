/// <summary>
/// One passive trait of a ball, from a ballattr row.
/// </summary>
public class PASSIVEATTR
{
    public int nType;
    public float nValue;
    public int nRace;
    public int nTriggerType;
    public float fTriggerValue;
    public string name;
}
