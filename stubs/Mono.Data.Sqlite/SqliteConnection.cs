// Replacement for Mono.Data.Sqlite's SqliteConnection: hands on to Microsoft.Data.Sqlite, taking Mono's "URI=file:path" or "Data Source=path" connection strings.
using System;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : IDisposable
    {
        readonly Ms.SqliteConnection inner;

        public SqliteConnection(string connectionString)
        {
            inner = new Ms.SqliteConnection(ToMicrosoft(connectionString));
        }

        public void Open() => inner.Open();

        public void Close() => inner.Close();

        public void Dispose() => inner.Dispose();

        public SqliteCommand CreateCommand() => new SqliteCommand(inner.CreateCommand());

        /// <summary>Turns Mono's "URI=file:path" or "Data Source=path[;Version=3...]" into a Microsoft connection string for the same file.</summary>
        internal static string ToMicrosoft(string mono)
        {
            string path = null;
            foreach (string part in (mono ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim().Replace(" ", "").ToLowerInvariant();
                string value = part.Substring(eq + 1).Trim();
                if (key == "uri")
                {
                    if (value.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) value = value.Substring(7);
                    else if (value.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) value = value.Substring(5);
                    path = value;
                }
                else if (key == "datasource" || key == "filename")
                {
                    path = value;
                }
            }
            if (path == null) throw new ArgumentException("no data source in connection string: " + mono);
            // Mono opens the file afresh each time; no pooling keeps a closed database free to move or delete.
            return new Ms.SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString();
        }
    }
}
