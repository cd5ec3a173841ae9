using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Asset bundles over Resources: bundle/name is the path. An asynchronous load hands its asset to
/// the callback on the next frame and is kept, for GetResource, until UnloadRes drops it.
/// </summary>
public class WWWLoader
{
    // Runs the callbacks' coroutines.
    class Runner : MonoBehaviour
    {
    }

    static WWWLoader s_Instance;
    Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
    GameObject m_Host;
    Runner m_Runner;

    public static WWWLoader Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = new WWWLoader();
        }
        return s_Instance;
    }

    public T GetResource<T>(string bundle, string name) where T : Object
    {
        Object obj;
        if (m_Loaded.TryGetValue(bundle + "/" + name, out obj) && obj && obj is T)
        {
            return (T)obj;
        }
        return Resources.Load<T>(bundle + "/" + name);
    }

    public void LoadResAsync<T>(string bundle, string name, System.Action<Object> callback) where T : Object
    {
        string path = bundle + "/" + name;
        // A bundle hands out the asset of that name whatever T says: the texture bundle holds
        // textures.
        Object obj = bundle == "texture" ? Resources.Load<Texture>(path) : (Object)Resources.Load<T>(path);
        m_Loaded[path] = obj;
        if (callback == null)
        {
            return;
        }
        if (!m_Host)
        {
            m_Host = new GameObject("WWWLoader");
            m_Runner = m_Host.AddComponent<Runner>();
        }
        m_Runner.StartCoroutine(CallBack(obj, callback));
    }

    public void UnloadRes(string bundle, string name)
    {
        m_Loaded.Remove(bundle + "/" + name);
    }

    IEnumerator CallBack(Object obj, System.Action<Object> callback)
    {
        yield return null;
        callback(obj);
    }
}
