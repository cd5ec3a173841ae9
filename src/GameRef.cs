using UnityEngine;

/// <summary>
/// Scene objects by name.
/// </summary>
public static class GameRef
{
    public static GameObject GetRef(string name)
    {
        return GameObject.Find(name);
    }
}
