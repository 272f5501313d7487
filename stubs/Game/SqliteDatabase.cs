/*
 * Replacement for the outside SQLite kit's SqliteDatabase (DataTable, DataRow and SqliteException
 * of the same kit are in src/): the constructor and ExecuteQuery that DataBaseManager calls,
 * handing the work to the Microsoft.Data.Sqlite package.
 */
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class SqliteDatabase
{
    private readonly string connection_string;

    /// <summary>
    /// Opens dbName in Application.persistentDataPath. The first time, the file is made from the
    /// seed: the SQL of the same name with .sql in Application.streamingAssetsPath.
    /// </summary>
    public SqliteDatabase(string dbName)
    {
        string path = Path.Combine(Application.persistentDataPath, dbName);
        bool is_new = !File.Exists(path);
        connection_string = new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString();
        if (is_new)
        {
            ExecuteQuery(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, Path.ChangeExtension(dbName, ".sql"))));
        }
    }

    /// <summary>
    /// Runs the statements. A select gives its columns under the names the query gives, each value
    /// as int, double, string, byte[] or null; other statements give an empty table.
    /// </summary>
    public DataTable ExecuteQuery(string query)
    {
        DataTable table = new DataTable();
        try
        {
            using (SqliteConnection connection = new SqliteConnection(connection_string))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = query;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        table.Columns.Add(reader.GetName(i));
                    }
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                        {
                            object value = reader.GetValue(i);
                            values[i] = value is long number ? (int)number : value is System.DBNull ? null : value;
                        }
                        table.AddRow(values);
                    }
                    while (reader.NextResult())
                    {
                    }
                }
            }
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new global::SqliteException(e.Message);
        }
        return table;
    }
}
