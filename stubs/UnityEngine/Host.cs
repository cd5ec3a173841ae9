// Stand-in for Unity's player loop and static services: EngineHost (the host's frame call), Time, Input, Screen, Random, Debug.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static double s_time, s_realtime;
        internal static float s_deltaTime;
        internal static int s_frameCount;

        // One frame: advance time and input, relay the game server's messages, Update every live active enabled
        // MonoBehaviour in creation order, then resume the due coroutines.
        public static void Tick(float deltaTime)
        {
            s_frameCount++;
            s_deltaTime = deltaTime;
            s_time += deltaTime;
            s_realtime += deltaTime;
            Input.NewFrame();
            GameServer.Relay();
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (Runs(mb)) mb.CallMessage("Update");
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_done && (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy)) c.m_done = true;
                else if (c.Ready()) c.Step();
            }
            s_coroutines.RemoveAll(c => c.m_done);
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
            s_objects.RemoveAll(go => go.m_destroyed);
        }

        // Destroys every object and zeroes time, input and screen; tests call it between tests.
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_time = s_realtime = 0;
            s_deltaTime = 0;
            s_frameCount = 0;
            Input.Reset();
            Screen.SetResolution(0, 0, false);
            Resources.ClearCache();
            UICamera.currentCamera = null;
            GameServer.Reset();
        }

        static bool Runs(MonoBehaviour mb) => !mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy;
        internal static void RegisterObject(GameObject go) { s_objects.Add(go); }
        internal static void RegisterBehaviour(MonoBehaviour mb) { s_behaviours.Add(mb); }
        internal static IEnumerable<GameObject> Objects() => s_objects;
        internal static void AddCoroutine(Coroutine c) { s_coroutines.Add(c); }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_coroutines) if (c.m_owner == (object)owner) c.m_done = true;
        }

        internal static void CallAwake(MonoBehaviour mb)
        {
            if (mb.m_awoken) return;
            mb.m_awoken = true;
            mb.CallMessage("Awake");
        }

        // Awake for the not yet awoken MonoBehaviours of the scene objects under go that are active in the hierarchy.
        internal static void AwakeTree(GameObject go)
        {
            if (go.m_isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour mb && !mb.m_destroyed) CallAwake(mb);
            foreach (Transform child in go.transform.m_children.ToArray()) AwakeTree(child.m_gameObject);
        }
    }

    public static class Time
    {
        public static float time => (float)EngineHost.s_time;
        public static float deltaTime => EngineHost.s_deltaTime;
        public static float realtimeSinceStartup => (float)EngineHost.s_realtime;
        public static int frameCount => EngineHost.s_frameCount;
    }

    public static class Input
    {
        static Vector3 s_mouse;
        static bool s_held, s_pendingDown, s_pendingUp, s_down, s_up;

        public static Vector3 mousePosition => s_mouse;
        public static bool GetMouseButton(int button) => button == 0 && s_held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_up;

        // Host side: the mouse (screen pixels, origin bottom-left) and the left button; Down/Up show for the next Tick.
        public static void SetMouse(Vector3 screenPos, bool buttonHeld)
        {
            s_mouse = screenPos;
            s_pendingDown |= buttonHeld && !s_held;
            s_pendingUp |= !buttonHeld && s_held;
            s_held = buttonHeld;
        }

        internal static void NewFrame()
        {
            s_down = s_pendingDown;
            s_up = s_pendingUp;
            s_pendingDown = s_pendingUp = false;
        }

        internal static void Reset() { s_mouse = Vector3.zero; s_held = s_pendingDown = s_pendingUp = s_down = s_up = false; }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Random
    {
        static System.Random s_random = new System.Random();

        // Unity 4's seed: setting it restarts the sequence (tests use it to repeat a battle).
        public static int seed { set { s_random = new System.Random(value); } }

        // min inclusive, max exclusive (min when they are equal).
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_random.Next(min, max) : s_random.Next(max + 1, min + 1);
        }

        public static float Range(float min, float max) => min + (max - min) * (float)s_random.NextDouble();
    }

    public static class Debug
    {
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }
}
