/*
 * Checks the Lua bridge to the config data and the local data round trip. A C# function registered
 * with Lua captures what a Lua call to DataMgr.GetData returns. A call with the wrong number of
 * arguments must surface as a C# exception. The save test works in its own folder and puts the old
 * folder back afterwards.
 */
using System;
using System.IO;
using Xunit;

public class LuaDataTests
{
    [Fact]
    public void LuaGetDataReturnsTheConfigValue()
    {
        string name = null;
        // The callback reads Lua argument 1 as a string and returns 0, so it pushes no results
        // back to Lua.
        LuaSystem.Instance().RegisterFunction("TestCapture", lua =>
        {
            name = lua.L_CheckString(1);
            return 0;
        });
        LuaSystem.Instance().DoString("TestCapture(DataMgr.GetData('ball', 1, 'name'))");
        Assert.Equal("Knight", name);
    }

    [Fact]
    public void LuaGetDataWithTwoArgumentsIsALuaError()
    {
        Exception e = Assert.ThrowsAny<Exception>(() => LuaSystem.Instance().DoString("DataMgr.GetData('ball', 1)"));
        Assert.Contains("wrong number of arguments", e.Message);
    }

    [Fact]
    public void LocalDataIsSavedAndReadBack()
    {
        string oldFolder = DataMgr.DataFolder;
        // A fresh GUID folder keeps this test apart from the fixture's folder. The finally block
        // deletes it, restores the old folder and reloads, so later tests see the old data again.
        DataMgr.DataFolder = Path.Combine(Path.GetTempPath(), "ballgame-test-" + Guid.NewGuid().ToString("N"));
        try
        {
            DataMgr.Instance().Load();
            DataMgr.Instance().SetLocalData("rookie", 3, "type", "1");
            DataMgr.Instance().SaveLocalData("rookie");
            DataMgr.Instance().Load();
            Assert.Equal("1", DataMgr.Instance().GetString("rookie", 3, "type"));
            // An id that was never set reads back as the empty string.
            Assert.Equal("", DataMgr.Instance().GetString("rookie", 4, "type"));
        }
        finally
        {
            Directory.Delete(DataMgr.DataFolder, true);
            DataMgr.DataFolder = oldFolder;
            DataMgr.Instance().Load();
        }
    }
}
