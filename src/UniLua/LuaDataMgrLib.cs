/*
 * Builds a Lua library table whose GetData passes a string, integer and string to
 * GameProcedure.GetData and returns its string.
 */
namespace UniLua
{
    internal class LuaDataMgrLib
    {
        public const string LIB_NAME = "DataMgr";

        public static int OpenLib(ILuaState lua)
        {
            var define = new NameFuncPair[]
            {
                new NameFuncPair("GetData", GetData),
            };
            lua.L_NewLib(define);
            // The one result is the library table that L_NewLib leaves on the stack.
            return 1;
        }

        private static int GetData(ILuaState lua)
        {
            // Any count other than three raises a Lua error.
            if (lua.GetTop() != 3)
                return lua.L_Error("wrong number of arguments");
            lua.PushString(GameProcedure.GetData(lua.L_CheckString(1), lua.L_CheckInteger(2), lua.L_CheckString(3)));
            return 1;
        }
    }

}
