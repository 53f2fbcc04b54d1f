// Part of the CRUD service stand-in: keeps each catalog's data lists as tables of a SQLite file.
// Values always travel as parameters; names are quoted. A list's columns come from its table,
// and a write that brings a new column adds it.
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace CrudService;

public class DataListStore(string directory)
{
    private static readonly Regex CatalogName = new("^[A-Za-z0-9_-]+$");

    public List<Dictionary<string, object>> Select(string catalog, string list, string field, string value)
    {
        using var connection = Open(catalog);
        RequireList(connection, catalog, list);
        var where = field == null ? "" : $" WHERE {Quote(field)} = $p0";
        return Read(Command(connection, $"SELECT * FROM {Quote(list)}{where}", value));
    }

    public List<Dictionary<string, object>> Filter(string catalog, string list, IDictionary<string, object> fieldValues)
    {
        using var connection = Open(catalog);
        RequireList(connection, catalog, list);
        var names = fieldValues.Keys.ToList();
        var where = names.Count == 0 ? "" : " WHERE " + string.Join(" AND ", names.Select((n, i) => $"{Quote(n)} = $p{i}"));
        return Read(Command(connection, $"SELECT * FROM {Quote(list)}{where}", names.Select(n => Plain(fieldValues[n])).ToArray()));
    }

    /// <summary>
    /// Runs the caller's SELECT on a read-only connection.
    /// </summary>
    public List<Dictionary<string, object>> Query(string catalog, string query)
    {
        using var connection = Open(catalog, readOnly: true);
        return Read(Command(connection, query));
    }

    public object Scalar(string catalog, string query)
    {
        using var connection = Open(catalog, readOnly: true);
        var result = Command(connection, query).ExecuteScalar()
            ?? throw new DataListException(StatusCodes.Status404NotFound, "The query found no value.");
        return result is DBNull ? null : result;
    }

    /// <summary>
    /// A foreign key column is named after the list it points at, plus "ID" (CustomerID points at
    /// Customer); the rows of that list whose FriendlyID the column holds are returned.
    /// </summary>
    public List<Dictionary<string, object>> ReferencedItems(string catalog, string list, string column)
    {
        if (!column.EndsWith("ID", StringComparison.Ordinal) || column.Length == 2)
            throw new DataListException(StatusCodes.Status400BadRequest, $"'{column}' is not a foreign key column.");
        var referenced = column[..^2];
        using var connection = Open(catalog);
        RequireList(connection, catalog, list);
        RequireList(connection, catalog, referenced);
        return Read(Command(connection,
            $"SELECT * FROM {Quote(referenced)} WHERE \"FriendlyID\" IN (SELECT {Quote(column)} FROM {Quote(list)})"));
    }

    public List<object> Columns(string catalog, string list)
    {
        using var connection = Open(catalog);
        RequireList(connection, catalog, list);
        using var reader = Command(connection, "SELECT cid, name, type, \"notnull\" FROM pragma_table_info($p0)", list).ExecuteReader();
        var columns = new List<object>();
        while (reader.Read())
        {
            var name = reader.GetString(1);
            columns.Add(new
            {
                Name = name, Type = ClrType(reader.GetString(2)).FullName, ColumnNumber = reader.GetInt32(0),
                IsGenerated = name == "_id", IsRequired = reader.GetBoolean(3), SimplifiedName = name
            });
        }
        return columns;
    }

    public void Upsert(string catalog, string list, string id, Dictionary<string, JsonElement> record)
    {
        using var connection = Open(catalog);
        var values = record.ToDictionary(p => p.Key, p => Plain(p.Value));
        values["_id"] = id;
        Insert(connection, list, values);
    }

    public void Update(string catalog, string list, string id, Dictionary<string, JsonElement> record)
    {
        using var connection = Open(catalog);
        RequireList(connection, catalog, list);
        var values = record.Where(p => p.Key != "_id").ToDictionary(p => p.Key, p => Plain(p.Value));
        AddMissingColumns(connection, list, values);
        var names = values.Keys.ToList();
        var set = string.Join(", ", names.Select((n, i) => $"{Quote(n)} = $p{i + 1}"));
        if (names.Count == 0) set = "\"_id\" = $p0";
        var changed = Command(connection, $"UPDATE {Quote(list)} SET {set} WHERE \"_id\" = $p0",
            names.Select(n => values[n]).Prepend(id).ToArray()).ExecuteNonQuery();
        if (changed == 0) throw new DataListException(StatusCodes.Status404NotFound, $"There is no row '{id}' in '{list}'.");
    }

    public void Delete(string catalog, string list, string id)
    {
        using var connection = Open(catalog);
        RequireList(connection, catalog, list);
        if (Command(connection, $"DELETE FROM {Quote(list)} WHERE \"_id\" = $p0", id).ExecuteNonQuery() == 0)
            throw new DataListException(StatusCodes.Status404NotFound, $"There is no row '{id}' in '{list}'.");
    }

    /// <summary>
    /// Deletes the rows that the caller's condition selects.
    /// </summary>
    public void DeleteWhere(string catalog, string list, string condition)
    {
        using var connection = Open(catalog);
        RequireList(connection, catalog, list);
        Command(connection, $"DELETE FROM {Quote(list)} WHERE ({condition})").ExecuteNonQuery();
    }

    /// <summary>
    /// Creates the lists of the seed file that a catalog does not hold yet. The file maps catalogs
    /// to lists, each with its Columns (name: SQLite type) and Rows (values in column order).
    /// </summary>
    public void Seed(string seedFile)
    {
        using var seed = JsonDocument.Parse(File.ReadAllText(seedFile));
        foreach (var catalog in seed.RootElement.EnumerateObject())
        {
            using var connection = Open(catalog.Name);
            foreach (var list in catalog.Value.EnumerateObject())
            {
                if (ListExists(connection, list.Name)) continue;
                var columns = list.Value.GetProperty("Columns").EnumerateObject().ToList();
                var definitions = columns.Select(c => $"{Quote(c.Name)} {c.Value.GetString()}{(c.Name == "_id" ? " PRIMARY KEY" : "")}");
                Command(connection, $"CREATE TABLE {Quote(list.Name)} ({string.Join(", ", definitions)})").ExecuteNonQuery();
                foreach (var row in list.Value.GetProperty("Rows").EnumerateArray())
                    Insert(connection, list.Name, columns.Zip(row.EnumerateArray()).ToDictionary(p => p.First.Name, p => Plain(p.Second)));
            }
        }
    }

    private void Insert(SqliteConnection connection, string list, Dictionary<string, object> values)
    {
        AddMissingColumns(connection, list, values);
        var names = values.Keys.ToList();
        var updates = names.Where(n => n != "_id").Select(n => $"{Quote(n)} = excluded.{Quote(n)}").ToList();
        var onConflict = updates.Count == 0 ? "DO NOTHING" : "DO UPDATE SET " + string.Join(", ", updates);
        Command(connection,
            $"INSERT INTO {Quote(list)} ({string.Join(", ", names.Select(Quote))}) VALUES ({string.Join(", ", names.Select((_, i) => $"$p{i}"))}) " +
            $"ON CONFLICT(\"_id\") {onConflict}",
            names.Select(n => values[n]).ToArray()).ExecuteNonQuery();
    }

    private static void AddMissingColumns(SqliteConnection connection, string list, Dictionary<string, object> values)
    {
        if (!ListExists(connection, list))
            Command(connection, $"CREATE TABLE {Quote(list)} (\"_id\" TEXT PRIMARY KEY)").ExecuteNonQuery();
        var existing = Read(Command(connection, "SELECT name FROM pragma_table_info($p0)", list)).Select(c => (string)c["name"]).ToHashSet();
        foreach (var (name, value) in values.Where(v => !existing.Contains(v.Key)))
            Command(connection, $"ALTER TABLE {Quote(list)} ADD COLUMN {Quote(name)} {SqlType(value)}").ExecuteNonQuery();
    }

    private SqliteConnection Open(string catalog, bool readOnly = false)
    {
        if (!CatalogName.IsMatch(catalog))
            throw new DataListException(StatusCodes.Status400BadRequest, $"'{catalog}' is not a catalog name.");
        Directory.CreateDirectory(directory);
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = Path.Combine(directory, catalog + ".db"),
            Mode = readOnly ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWriteCreate
        }.ToString());
        connection.Open();
        return connection;
    }

    private static bool ListExists(SqliteConnection connection, string list) =>
        Command(connection, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = $p0", list).ExecuteScalar() is > 0L;

    private static void RequireList(SqliteConnection connection, string catalog, string list)
    {
        if (!ListExists(connection, list))
            throw new DataListException(StatusCodes.Status404NotFound, $"The data list '{list}' was not found in catalog '{catalog}'.");
    }

    private static SqliteCommand Command(SqliteConnection connection, string sql, params object[] values)
    {
        var command = connection.CreateCommand();
        command.CommandText = sql;
        for (var i = 0; i < values.Length; i++) command.Parameters.AddWithValue($"$p{i}", values[i] ?? DBNull.Value);
        return command;
    }

    /// <summary>
    /// Rows as column-to-value maps; a BOOLEAN column reads back as true or false.
    /// </summary>
    private static List<Dictionary<string, object>> Read(SqliteCommand command)
    {
        using var reader = command.ExecuteReader();
        var rows = new List<Dictionary<string, object>>();
        while (reader.Read())
        {
            var row = new Dictionary<string, object>();
            for (var i = 0; i < reader.FieldCount; i++)
                row[reader.GetName(i)] = reader.IsDBNull(i) ? null
                    : reader.GetDataTypeName(i).Equals("BOOLEAN", StringComparison.OrdinalIgnoreCase) ? reader.GetInt64(i) != 0
                    : reader.GetValue(i);
            rows.Add(row);
        }
        return rows;
    }

    private static object Plain(object value) => value is not JsonElement element ? value : element.ValueKind switch
    {
        JsonValueKind.String => element.GetString(),
        JsonValueKind.Number => element.TryGetInt64(out var whole) ? whole : element.GetDouble(),
        JsonValueKind.True => true,
        JsonValueKind.False => false,
        JsonValueKind.Null or JsonValueKind.Undefined => null,
        _ => element.GetRawText()
    };

    private static string SqlType(object value) => value switch
    {
        bool => "BOOLEAN",
        long => "INTEGER",
        double => "REAL",
        _ => "TEXT"
    };

    private static Type ClrType(string sqlType) => sqlType.ToUpperInvariant() switch
    {
        "BOOLEAN" => typeof(bool),
        "INTEGER" => typeof(long),
        "REAL" => typeof(double),
        "DATETIME" => typeof(DateTime),
        _ => typeof(string)
    };

    private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
}
