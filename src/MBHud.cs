using UnityEngine;

/// <summary>
/// A damage number over the field (one per damage wall, growing as the wall hits again), shown
/// on its UILabel (layout atlas/bloodnum).
/// </summary>
public class MBHud : MonoBehaviour
{
    int m_nNumber;

    public void InitPos(Vector2 pos, Vector2 dir)
    {
        transform.position = MB.MBMap.CellToWorld(pos);
    }

    public int GetEndNumber()
    {
        return m_nNumber;
    }

    public void Show(int number, bool bNew)
    {
        m_nNumber = number;
        gameObject.GetComponentInChildren<UILabel>().text = number.ToString();
    }
}
