// Stand-in for UniLua's LuaAPI and LuaState on MoonSharp: a value stack of MoonSharp DynValues over
// one MoonSharp Script. A C# function called from Lua gets its own stack holding its arguments;
// a Lua error is a MoonSharp ScriptRuntimeException (L_DoString lets it through to the caller).
using System;
using System.Collections.Generic;
using System.IO;
using MoonSharp.Interpreter;

namespace UniLua
{
    public static class LuaAPI
    {
        public static ILuaState NewState() => new LuaState();
    }

    public class LuaState : ILuaState
    {
        Script m_Script = new Script(CoreModules.None);
        List<DynValue> m_Stack = new List<DynValue>();

        // MoonSharp takes the UnityEngine.* stand-ins for Unity: its warm-up message is kept off the console.
        static LuaState()
        {
            TextWriter console = Console.Out;
            Console.SetOut(TextWriter.Null);
            try { Script.WarmUp(); }
            finally { Console.SetOut(console); }
        }

        // Index 1..n from the bottom, -1..-n from the top; outside the stack is nil.
        DynValue At(int index)
        {
            int i = index > 0 ? index - 1 : m_Stack.Count + index;
            return i < 0 || i >= m_Stack.Count ? DynValue.Nil : m_Stack[i];
        }

        public int GetTop() => m_Stack.Count;
        public void Pop(int n) { m_Stack.RemoveRange(m_Stack.Count - n, n); }
        public void PushString(string s) { m_Stack.Add(DynValue.NewString(s)); }
        public void PushInteger(int n) { m_Stack.Add(DynValue.NewNumber(n)); }
        public void PushCSharpFunction(CSharpFunctionDelegate f) { m_Stack.Add(Callback(f)); }
        public int ToInteger(int index) => (int)(At(index).CastToNumber() ?? 0);
        public void GetGlobal(string name) { m_Stack.Add(m_Script.Globals.Get(name)); }
        public void SetGlobal(string name) { m_Script.Globals.Set(name, At(-1)); Pop(1); }

        // Pops the function and its arguments, pushes numResults results (-1: all of them).
        public void Call(int numArgs, int numResults)
        {
            int funcIndex = m_Stack.Count - numArgs - 1;
            DynValue func = m_Stack[funcIndex];
            DynValue[] args = m_Stack.GetRange(funcIndex + 1, numArgs).ToArray();
            m_Stack.RemoveRange(funcIndex, numArgs + 1);
            DynValue ret = m_Script.Call(func, args);
            DynValue[] results = ret.Type == DataType.Tuple ? ret.Tuple : ret.Type == DataType.Void ? new DynValue[0] : new[] { ret };
            int count = numResults < 0 ? results.Length : numResults;
            for (int i = 0; i < count; ++i) m_Stack.Add(i < results.Length ? results[i] : DynValue.Nil);
        }

        public string L_CheckString(int narg)
        {
            DynValue v = At(narg);
            if (v.Type != DataType.String && v.Type != DataType.Number) ArgError(narg, "string", v);
            return v.CastToString();
        }

        public int L_CheckInteger(int narg)
        {
            DynValue v = At(narg);
            double? d = v.CastToNumber();
            if (!d.HasValue) ArgError(narg, "number", v);
            return (int)d.Value;
        }

        public int L_Error(string fmt) { throw new ScriptRuntimeException(fmt); }

        public void L_NewLib(NameFuncPair[] define)
        {
            Table lib = new Table(m_Script);
            foreach (NameFuncPair p in define) lib.Set(p.name, Callback(p.func));
            m_Stack.Add(DynValue.NewTable(lib));
        }

        // Calls openFunc with the module name, leaves its result on the stack and, if global, sets that global too.
        public void L_RequireF(string moduleName, CSharpFunctionDelegate openFunc, bool global)
        {
            PushCSharpFunction(openFunc);
            PushString(moduleName);
            Call(1, 1);
            if (global) m_Script.Globals.Set(moduleName, At(-1));
        }

        public void L_OpenLibs() { m_Script.Globals.RegisterCoreModules(CoreModules.Preset_Default); }
        public void L_DoString(string s) { m_Script.DoString(s); }

        // Runs f on a stack of its own holding the arguments; its results are the top values it reports.
        DynValue Callback(CSharpFunctionDelegate f)
        {
            return DynValue.NewCallback((ctx, args) =>
            {
                List<DynValue> saved = m_Stack;
                m_Stack = new List<DynValue>();
                try
                {
                    for (int i = 0; i < args.Count; ++i) m_Stack.Add(args[i]);
                    int n = f(this);
                    if (n == 0) return DynValue.Void;
                    DynValue[] results = m_Stack.GetRange(m_Stack.Count - n, n).ToArray();
                    return n == 1 ? results[0] : DynValue.NewTuple(results);
                }
                finally { m_Stack = saved; }
            });
        }

        static void ArgError(int narg, string expected, DynValue got)
        {
            throw new ScriptRuntimeException("bad argument #" + narg + " (" + expected + " expected, got " + got.Type.ToLuaTypeString() + ")");
        }
    }
}
