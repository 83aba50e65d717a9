// Stands in for the "SQLite Kit" Unity plug-in (SQLiteDB / SQLiteQuery in the global namespace, on C#-SQLite).
// It hands on to Microsoft.Data.Sqlite. OpenStream writes the database bytes to a temp file and opens it
// read-only. The getters keep the plug-in's strict typing: a column is found by its exact name, and the
// value's storage class must match (INTEGER for GetInteger, REAL for GetDouble, TEXT for GetString).
// GetString gives "" for NULL.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

public class SQLiteDB
{
    SqliteConnection connection;
    string tempFile;

    internal SqliteConnection Connection
    {
        get
        {
            if (connection == null) throw new InvalidOperationException("SQLiteDB: database is not open");
            return connection;
        }
    }

    /// <summary>Opens the database held in the stream (a MemoryStream, read whole whatever its position).</summary>
    public void OpenStream(string name, Stream stream)
    {
        tempFile = Path.Combine(Path.GetTempPath(), "sqlitedb-" + Guid.NewGuid().ToString("N") + ".db");
        File.WriteAllBytes(tempFile, ((MemoryStream)stream).ToArray());
        SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
        builder.DataSource = tempFile;
        builder.Mode = SqliteOpenMode.ReadOnly;
        builder.Pooling = false; // so the file is really closed by Close and can be deleted
        connection = new SqliteConnection(builder.ToString());
        try
        {
            connection.Open();
        }
        catch
        {
            Close();
            throw;
        }
    }

    /// <summary>Closes the database (every caller releases its queries first). Does nothing when not open.</summary>
    public void Close()
    {
        if (connection != null)
        {
            connection.Dispose();
            connection = null;
        }
        if (tempFile != null)
        {
            try { File.Delete(tempFile); } catch (IOException) { }
            tempFile = null;
        }
    }
}

public class SQLiteQuery
{
    SqliteCommand command;
    SqliteDataReader reader;
    readonly Dictionary<string, int> columns = new Dictionary<string, int>(StringComparer.Ordinal);

    /// <summary>Prepares the statement; throws SqliteException on an error such as a missing table.</summary>
    public SQLiteQuery(SQLiteDB db, string sql)
    {
        command = db.Connection.CreateCommand();
        command.CommandText = sql;
        try
        {
            reader = command.ExecuteReader();
        }
        catch
        {
            command.Dispose();
            throw;
        }
        for (int i = 0; i < reader.FieldCount; i++) columns.TryAdd(reader.GetName(i), i);
    }

    /// <summary>Moves to the next row; false when there are no more.</summary>
    public bool Step()
    {
        if (reader == null) throw new InvalidOperationException("SQLiteQuery: query was released");
        return reader.Read();
    }

    public int GetInteger(string col)
    {
        object value = Value(col);
        if (value is long number) return (int)number;
        throw WrongType(col, "INTEGER", value);
    }

    public double GetDouble(string col)
    {
        object value = Value(col);
        if (value is double number) return number;
        throw WrongType(col, "REAL", value);
    }

    public string GetString(string col)
    {
        object value = Value(col);
        if (value is string text) return text;
        if (value is DBNull) return "";
        throw WrongType(col, "TEXT", value);
    }

    /// <summary>Finishes the statement. Safe to call more than once.</summary>
    public void Release()
    {
        if (reader != null)
        {
            reader.Dispose();
            reader = null;
        }
        if (command != null)
        {
            command.Dispose();
            command = null;
        }
    }

    object Value(string col)
    {
        if (reader == null) throw new InvalidOperationException("SQLiteQuery: query was released");
        int index;
        if (!columns.TryGetValue(col, out index)) throw new ArgumentException("SQLiteQuery: no column named '" + col + "'");
        return reader.GetValue(index);
    }

    static Exception WrongType(string col, string wanted, object value)
    {
        string found = value is long ? "INTEGER" : value is double ? "REAL" : value is string ? "TEXT" : value is DBNull ? "NULL" : "BLOB";
        return new InvalidCastException("SQLiteQuery: column '" + col + "' holds " + found + ", not " + wanted);
    }
}
