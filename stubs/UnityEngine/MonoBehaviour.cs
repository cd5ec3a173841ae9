// Stand-in for Unity's MonoBehaviour and coroutines (Coroutine, YieldInstruction, WaitForSeconds).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            EngineHost.AddCoroutine(c);
            c.Step();
            return c;
        }

        // Runs an IEnumerator method of this class (any access, no parameters) by name.
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = FindMethod(GetType(), methodName, 0);
            if (m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                return StartCoroutine((IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null));
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
            return null;
        }

        public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }

        // Calls a method by name like Unity's messages: any access, on the class chain; with a value, a
        // one-parameter method taking it is preferred, else a parameterless one.
        internal void CallMessage(string methodName, object value = null)
        {
            MethodInfo m = value == null ? null : FindMethod(GetType(), methodName, 1);
            if (m != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, new object[] { value }, null);
            else
                FindMethod(GetType(), methodName, 0)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) { found = m; break; }
            return s_methods[key] = found;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    // A running coroutine: it waits a frame on null and the given time on WaitForSeconds.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        readonly IEnumerator m_routine;
        internal bool m_done;
        int m_waitFrame;
        double m_waitUntil = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

        internal bool Ready()
        {
            return !m_done && Time.frameCount > m_waitFrame && (m_waitUntil < 0 || EngineHost.s_time >= m_waitUntil);
        }

        // Runs until the next yield or the end.
        internal void Step()
        {
            m_waitUntil = -1;
            try { m_done = !m_routine.MoveNext(); }
            catch { m_done = true; throw; }
            if (m_done) return;
            m_waitFrame = Time.frameCount;
            // Yielding another Coroutine waits only one frame here; Unity waits until that
            // coroutine has finished.
            if (m_routine.Current is WaitForSeconds w) m_waitUntil = EngineHost.s_time + w.m_seconds;
        }
    }
}
