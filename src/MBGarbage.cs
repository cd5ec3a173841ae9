using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A pool of objects by name: Add hides an object and keeps it, Spawn hands a kept one back or
/// makes a new one from its bundle.
/// </summary>
public class MBGarbage : Singleton<MBGarbage>
{
    Dictionary<string, Stack<GameObject>> m_Pool = new Dictionary<string, Stack<GameObject>>();

    public GameObject Spawn(string bundle, string name)
    {
        Stack<GameObject> pool;
        if (m_Pool.TryGetValue(name, out pool))
        {
            while (pool.Count > 0)
            {
                // Objects destroyed since they were kept are skipped.
                GameObject kept = pool.Pop();
                if (kept)
                {
                    return kept;
                }
            }
        }
        GameObject obj = (GameObject)Object.Instantiate(WWWLoader.Instance().GetResource<GameObject>(bundle, name));
        obj.name = name;
        return obj;
    }

    public void Add(string name, GameObject obj)
    {
        obj.SetActive(false);
        Stack<GameObject> pool;
        if (!m_Pool.TryGetValue(name, out pool))
        {
            pool = new Stack<GameObject>();
            m_Pool.Add(name, pool);
        }
        pool.Push(obj);
    }
}
