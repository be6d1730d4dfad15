// Replaces the SQLite wrapper scripts (global SqliteDatabase / DataTable / DataRow) and Mono.Data.Sqlite's
// SqliteException, over Microsoft.Data.Sqlite. The database file lives under Application.persistentDataPath
// and is copied there from Application.streamingAssetsPath when absent; every SQLite failure is thrown as
// Mono.Data.Sqlite.SqliteException.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class SqliteDatabase
{
    readonly string m_path;

    public SqliteDatabase(string dbName)
    {
        m_path = Path.Combine(Application.persistentDataPath, dbName);
        if (File.Exists(m_path)) return;
        string source = Path.Combine(Application.streamingAssetsPath, dbName);
        if (!File.Exists(source)) return;
        Directory.CreateDirectory(Path.GetDirectoryName(m_path));
        File.Copy(source, m_path);
    }

    /// <summary>Runs the statement as given and returns every row it yields.</summary>
    public DataTable ExecuteQuery(string query)
    {
        // No pooling: a file deleted and copied again must be opened afresh.
        string connection = new SqliteConnectionStringBuilder { DataSource = m_path, Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString();
        try
        {
            using (SqliteConnection db = new SqliteConnection(connection))
            {
                db.Open();
                using (SqliteCommand command = db.CreateCommand())
                {
                    command.CommandText = query;
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        DataTable table = new DataTable();
                        for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i));
                        while (reader.Read())
                        {
                            DataRow row = new DataRow();
                            for (int i = 0; i < reader.FieldCount; i++) row[table.Columns[i]] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            table.Rows.Add(row);
                        }
                        return table;
                    }
                }
            }
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new Mono.Data.Sqlite.SqliteException(e.Message, e);
        }
    }
}

public class DataTable
{
    public List<string> Columns { get; } = new List<string>();
    public List<DataRow> Rows { get; } = new List<DataRow>();
}

/// <summary>One result row; a column is read by its name (TEXT as string, INTEGER as long, REAL as double,
/// BLOB as byte[], NULL as null).</summary>
public class DataRow
{
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    public object this[string column]
    {
        get { return m_values[column]; }
        set { m_values[column] = value; }
    }
}

namespace Mono.Data.Sqlite
{
    public class SqliteException : System.Data.Common.DbException
    {
        public SqliteException(string message, Exception inner) : base(message, inner) { }
    }
}
