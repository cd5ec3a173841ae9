using UnityEngine;

/// <summary>
/// Effects are blank placeholders (there is no art) named after the effect, taken from the
/// MBGarbage pool and shown under their parent, the effect root when none is given.
/// </summary>
public class EffectManager
{
    static EffectManager s_Instance;

    public static EffectManager Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = new EffectManager();
        }
        return s_Instance;
    }

    public GameObject AddEffectByRecycle(string bundle, string name, Vector3 pos, Transform parent)
    {
        GameObject obj = MBGarbage.Instance.Spawn(bundle, name);
        obj.transform.parent = parent;
        obj.transform.position = pos;
        obj.SetActive(true);
        return obj;
    }

    public void AddEffectByRecycle(string name, Vector3 pos)
    {
        AddEffectByRecycle("effect", name, pos, MB.MBMap.EffectRootTrans);
    }

    public GameObject AddCellEffectByRecycle(string name, Vector3 cellPos)
    {
        return AddEffectByRecycle("effect", name, MB.MBMap.CellToWorld(cellPos), MB.MBMap.EffectRootTrans);
    }
}
