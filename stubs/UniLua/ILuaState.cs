// Stand-in for UniLua's ILuaState, NameFuncPair and CSharpFunctionDelegate, handed on to MoonSharp:
// only the calls the game makes (LuaDataMgrLib and LuaSystem).
namespace UniLua
{
    // A C# function called from Lua: its arguments are the stack (1..GetTop()); it pushes its results and returns how many.
    public delegate int CSharpFunctionDelegate(ILuaState lua);

    public struct NameFuncPair
    {
        public string name;
        public CSharpFunctionDelegate func;
        public NameFuncPair(string name, CSharpFunctionDelegate func) { this.name = name; this.func = func; }
    }

    public interface ILuaState
    {
        int GetTop();
        void Pop(int n);
        void PushString(string s);
        void PushInteger(int n);
        void PushCSharpFunction(CSharpFunctionDelegate f);
        int ToInteger(int index);
        void GetGlobal(string name);
        void SetGlobal(string name);
        void Call(int numArgs, int numResults);
        string L_CheckString(int narg);
        int L_CheckInteger(int narg);
        int L_Error(string fmt);
        void L_NewLib(NameFuncPair[] define);
        void L_RequireF(string moduleName, CSharpFunctionDelegate openFunc, bool global);
        void L_OpenLibs();
        void L_DoString(string s);
    }
}
