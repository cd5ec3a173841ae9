using UnityEngine;

/// <summary>
/// The aim preview line: its three points. There is no renderer to show or hide it.
/// </summary>
public class MBLineRender
{
    static MBLineRender s_Instance;
    Vector3[] m_Pos = new Vector3[3];

    public static MBLineRender Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = new MBLineRender();
        }
        return s_Instance;
    }

    public void SetPos(Vector3 p0, Vector3 p1, Vector3 p2)
    {
        m_Pos[0] = p0;
        m_Pos[1] = p1;
        m_Pos[2] = p2;
    }

    public void Show(bool bShow)
    {
    }
}
