// Replacement for Mono.Data.Sqlite's SqliteCommand: hands on to Microsoft.Data.Sqlite.
using System;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Passes command text, queries and disposal on to a Microsoft.Data.Sqlite command; CommandText
    /// can only be set here, while Mono's can also be read.
    /// </summary>
    public class SqliteCommand : IDisposable
    {
        readonly Ms.SqliteCommand inner;

        internal SqliteCommand(Ms.SqliteCommand command) { inner = command; }

        public string CommandText
        {
            set => inner.CommandText = value;
        }

        public SqliteDataReader ExecuteReader() => new SqliteDataReader(inner.ExecuteReader());

        public int ExecuteNonQuery() => inner.ExecuteNonQuery();

        public void Dispose() => inner.Dispose();
    }
}
