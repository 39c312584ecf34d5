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
    public class SqliteDataReader : IDisposable
    {
        readonly Ms.SqliteDataReader inner;

        internal SqliteDataReader(Ms.SqliteDataReader reader) { inner = reader; }

        public bool Read() => inner.Read();

        public void Close() => inner.Close();

        public void Dispose() => inner.Dispose();

        public string GetString(int i)
        {
            object v = Value(i);
            switch (v)
            {
                case null: return string.Empty;
                case string s: return s;
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case byte[] b: return System.Text.Encoding.UTF8.GetString(b);
                default: return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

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
                    if (bool.TryParse(s, out bool b)) return b ? 1 : 0;
                    throw new InvalidCastException("column " + i + " holds '" + s + "', not a number");
                default: throw new InvalidCastException("column " + i + " holds a " + v.GetType().Name + ", not a number");
            }
        }

        /// <summary>Text is parsed as a date; a whole number is Unix seconds and a fraction a Julian day, as SQLite's date functions take them.</summary>
        public DateTime GetDateTime(int i)
        {
            object v = Value(i);
            if (v is string t && long.TryParse(t.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long secs)) v = secs;
            else if (v is string u && double.TryParse(u.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double days)) v = days;
            switch (v)
            {
                case null: return DateTime.MinValue;
                case long l: return DateTimeOffset.FromUnixTimeSeconds(l).LocalDateTime;
                case double d: return DateTime.FromOADate(d - 2415018.5);
                case string s: return DateTime.Parse(s, CultureInfo.InvariantCulture);
                default: throw new InvalidCastException("column " + i + " holds a " + v.GetType().Name + ", not a date");
            }
        }

        object Value(int i) => inner.IsDBNull(i) ? null : inner.GetValue(i);
    }
}
