// Replacement for Mono.Data.Sqlite's SqliteDataReader: hands on to Microsoft.Data.Sqlite, converting between stored types as Mono's lenient reader does.
using System;
using System.Globalization;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Rows of a query. The getters convert what the column holds rather than throw: digits stored as TEXT read
    /// as numbers, numbers read as text, and NULL reads as 0 or an empty string.
    /// </summary>
    public class SqliteDataReader
    {
        readonly Ms.SqliteDataReader inner;

        internal SqliteDataReader(Ms.SqliteDataReader reader) { inner = reader; }

        public bool Read() => inner.Read();

        public void Close() => inner.Close();

        public string GetString(int i)
        {
            object v = Value(i);
            switch (v)
            {
                case null: return string.Empty;
                case string s: return s;
                default: return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        public bool IsDBNull(int i) => inner.IsDBNull(i);

        public short GetInt16(int i) => checked((short)GetInt64(i));

        public int GetInt32(int i) => checked((int)GetInt64(i));

        public long GetInt64(int i)
        {
            object v = Value(i);
            switch (v)
            {
                case null: return 0;
                case long l: return l;
                case double d: return (long)d;
                case string s:
                    s = s.Trim();
                    if (s.Length == 0) return 0;
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long n)) return n;
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double f)) return (long)f;
                    throw new InvalidCastException("column " + i + " holds '" + s + "', not a number");
                default: throw new InvalidCastException("column " + i + " holds a " + v.GetType().Name + ", not a number");
            }
        }

        /// <summary>A date kept as text (the game writes "yyyy-MM-dd HH:mm:ss"); NULL reads as DateTime.MinValue.</summary>
        public DateTime GetDateTime(int i)
        {
            object v = Value(i);
            if (v == null) return DateTime.MinValue;
            if (v is string s) return DateTime.Parse(s, CultureInfo.InvariantCulture);
            throw new InvalidCastException("column " + i + " holds a " + v.GetType().Name + ", not a date");
        }

        object Value(int i) => inner.IsDBNull(i) ? null : inner.GetValue(i);
    }
}
