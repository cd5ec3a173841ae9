using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host's part, as Unity does it: the screen, the scene objects the game finds by name, the
/// MBGame object, the user's mouse and the frames.
/// </summary>
public static class BattleHost
{
    public static MBGame CreateScene(long idUser)
    {
        EngineHost.Reset();
        Screen.SetResolution(640, 960, false);
        GameObject main = new GameObject("Main Camera");
        UICamera.currentCamera = main.AddComponent<Camera>();
        Camera battle = new GameObject("BattleCamera").AddComponent<Camera>();
        battle.orthographicSize = 20;
        GameObject root = new GameObject("UI Root");
        NGUITools.SetChild(root, new GameObject("Anchor_Center"));
        NGUITools.SetChild(root, new GameObject("Front_NormalCenter"));
        new GameObject("EffectRoot");
        HtttpManager.Instance().idUser = idUser;
        return new GameObject("MBGame").AddComponent<MBGame>();
    }

    public static List<msg.BattleSoldier> Soldiers(int count)
    {
        List<msg.BattleSoldier> list = new List<msg.BattleSoldier>();
        for (int i = 0; i < count; ++i)
        {
            list.Add(new msg.BattleSoldier { iduser = i + 1, strName = "user" + (i + 1) });
        }
        return list;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            EngineHost.Tick(MBGame.FrameDelta);
        }
    }

    /// <summary>
    /// Presses on the ball, drags len world units towards angle (degrees) and releases: the ball
    /// flies the other way.
    /// </summary>
    public static void Drag(Ballbase ball, float angle, float len)
    {
        Vector3 from = MB.MBMap.WorldToScreen(ball.transform.position);
        Vector3 to = MB.MBMap.WorldToScreen(ball.transform.position + Quaternion.Euler(0, 0, angle) * Vector3.right * len);
        Input.SetMouse(from, true);
        Frames(1);
        Input.SetMouse((from + to) / 2, true);
        Frames(1);
        Input.SetMouse(to, true);
        Frames(1);
        Input.SetMouse(to, false);
        Frames(1);
    }
}
