// Stand-in for the game server (multiplayer battles): one room of four users. No socket, no address: a client's
// Send queues a battle message, and at the start of the next frame (EngineHost.Tick) it is relayed back to the
// room, the sender included, through the delivery callback the client registered.
using System;
using System.Collections.Generic;

public static class GameServer
{
    static List<object> s_queue = new List<object>();

    // The room's receiver: the one client in this process registers it when its battle starts.
    public static Action<object> Receive;

    public static void Send(object msg)
    {
        s_queue.Add(msg);
    }

    // What is sent while relaying waits for the frame after.
    internal static void Relay()
    {
        List<object> sent = s_queue;
        s_queue = new List<object>();
        foreach (object msg in sent)
        {
            if (Receive != null) Receive(msg);
        }
    }

    internal static void Reset()
    {
        s_queue.Clear();
        Receive = null;
    }
}
