/*
 * Reads tab-separated tables by id and column, and keeps a per-user copy that can be edited and
 * written back. Instance gives one shared DataMgr whose two caches fill on first use. GetTable
 * reads the config file beside the program, and GetLocalTable reads the file of the same name
 * under DataFolder. GetString asks the local table first, cell by cell, so a local row overrides
 * only the columns it holds and the rest come from the config. SetLocalData changes only the
 * cached local table, so SaveLocalData must follow to keep the edit; Load drops both caches,
 * unsaved edits included.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// The config tables of res/config and the local tables the game writes under DataFolder. A table
/// file is tab-separated: a header row of column names, then one row per id (the first column).
/// Tables load on first use; a local table is looked up before the config table of the same name.
/// </summary>
public class DataMgr
{
    public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ballgame");

    class DataTable
    {
        public List<string> columns = new List<string>();
        public SortedDictionary<int, Dictionary<string, string>> rows = new SortedDictionary<int, Dictionary<string, string>>();
    }

    static DataMgr s_Instance;
    Dictionary<string, DataTable> m_Tables = new Dictionary<string, DataTable>();
    Dictionary<string, DataTable> m_LocalTables = new Dictionary<string, DataTable>();

    public static DataMgr Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = new DataMgr();
        }
        return s_Instance;
    }

    /// <summary>
    /// Forgets every loaded table; the next use reads the files again.
    /// </summary>
    public void Load()
    {
        m_Tables.Clear();
        m_LocalTables.Clear();
    }

    /// <summary>
    /// "" when the table has no such row or column.
    /// </summary>
    public string GetString(string table, int id, string column)
    {
        // An empty cell and a missing one both end as "", so callers cannot tell them apart.
        string value;
        if (TryGet(GetLocalTable(table), id, column, out value))
            return value;
        if (TryGet(GetTable(table), id, column, out value))
            return value;
        return string.Empty;
    }

    public void SetLocalData(string table, int id, string column, string value)
    {
        DataTable data = GetLocalTable(table);
        // New columns are appended, so a saved file keeps its old column order and adds new ones
        // at the end.
        if (!data.columns.Contains(column))
        {
            data.columns.Add(column);
        }
        Dictionary<string, string> row;
        if (!data.rows.TryGetValue(id, out row))
        {
            row = new Dictionary<string, string>();
            // The id cell is filled so the saved row carries its key, since a table made with no
            // file starts with the id column alone.
            row["id"] = id.ToString();
            data.rows[id] = row;
        }
        row[column] = value;
    }

    public void SaveLocalData(string table)
    {
        DataTable data = GetLocalTable(table);
        StringBuilder text = new StringBuilder();
        text.Append(string.Join("\t", data.columns)).Append('\n');
        // Rows come out in ascending id order because rows is a SortedDictionary.
        foreach (Dictionary<string, string> row in data.rows.Values)
        {
            string[] cells = new string[data.columns.Count];
            for (int i = 0; i < cells.Length; ++i)
            {
                // A column the row lacks leaves null in cells, which string.Join writes as an
                // empty cell, keeping the tabs aligned with the header.
                row.TryGetValue(data.columns[i], out cells[i]);
            }
            text.Append(string.Join("\t", cells)).Append('\n');
        }
        Directory.CreateDirectory(DataFolder);
        // Each save rewrites the whole file.
        File.WriteAllText(Path.Combine(DataFolder, table + ".txt"), text.ToString());
    }

    static bool TryGet(DataTable data, int id, string column, out string value)
    {
        value = null;
        Dictionary<string, string> row;
        return data.rows.TryGetValue(id, out row) && row.TryGetValue(column, out value);
    }

    DataTable GetTable(string table)
    {
        DataTable data;
        if (!m_Tables.TryGetValue(table, out data))
        {
            data = ReadTable(Path.Combine(AppContext.BaseDirectory, "res", "config", table + ".txt"));
            m_Tables[table] = data;
        }
        return data;
    }

    DataTable GetLocalTable(string table)
    {
        DataTable data;
        if (!m_LocalTables.TryGetValue(table, out data))
        {
            data = ReadTable(Path.Combine(DataFolder, table + ".txt"));
            if (data.columns.Count == 0)
            {
                data.columns.Add("id");
            }
            m_LocalTables[table] = data;
        }
        return data;
    }

    // A missing file is an empty table.
    static DataTable ReadTable(string path)
    {
        DataTable data = new DataTable();
        if (!File.Exists(path))
            return data;
        string[] lines = File.ReadAllText(path).Split('\n');
        for (int i = 0; i < lines.Length; ++i)
        {
            // Trimming '\r' lets files with Windows line endings load; blank lines, including the
            // one after a final newline, are skipped.
            string line = lines[i].TrimEnd('\r');
            if (line.Length == 0)
                continue;
            string[] cells = line.Split('\t');
            // The first non-empty line is taken as the header.
            if (data.columns.Count == 0)
            {
                data.columns.AddRange(cells);
                continue;
            }
            Dictionary<string, string> row = new Dictionary<string, string>();
            // Cells past the header width are dropped, and the columns a short row lacks stay
            // absent, which GetString then treats as missing.
            for (int c = 0; c < cells.Length && c < data.columns.Count; ++c)
            {
                row[data.columns[c]] = cells[c];
            }
            // The key is the first cell parsed as an int, so a later row with the same id replaces
            // the earlier one, and a non-numeric first cell makes int.Parse throw and the whole
            // table fails to load.
            data.rows[int.Parse(cells[0])] = row;
        }
        return data;
    }
}
