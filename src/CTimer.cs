using UnityEngine;

/// <summary>
/// A repeating interval on Time.time: once started, ToNextTime is true once each time the interval
/// has passed.
/// </summary>
public class CTimer
{
    float m_fInterval;
    float m_fNextTime;
    bool m_bActive;

    public void StartUp(float interval)
    {
        m_fInterval = interval;
        m_fNextTime = Time.time + interval;
        m_bActive = true;
    }

    public bool ToNextTime()
    {
        if (Time.time < m_fNextTime)
        {
            return false;
        }
        m_fNextTime = Time.time + m_fInterval;
        return true;
    }

    public bool IsActive()
    {
        return m_bActive;
    }

    public void Clear()
    {
        m_bActive = false;
    }
}
