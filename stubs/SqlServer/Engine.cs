// The SQL side of the SQL Server stand-in: data files, procedures, dialect, result sets.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer;

public sealed partial class SqlServerStandIn
{
    record Proc(List<string> Statements, string Return);

    enum Kind { Int, Flt, Bit, Date, Str, Bin }

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    const RegexOptions IC = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
    static readonly string[] DateFormats =
        { "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF" };

    /// <summary>
    /// Requests run one at a time under this lock, whereas SQL Server serves sessions concurrently.
    /// </summary>
    readonly object gate = new(); // one request at a time on the database
    readonly Dictionary<string, Proc> procs = new(StringComparer.OrdinalIgnoreCase);
    string raised; // message of the last raise_error()

    // The whole database; take a lock on nothing else: use Select() from other threads while the server runs.
    public SqliteConnection Db { get; private set; }

    // Rows of a query on the database (values as SQLite gives them: long, double, string, byte[], DBNull).
    public List<object[]> Select(string sql)
    {
        lock (gate)
        {
            using var c = Db.CreateCommand();
            c.CommandText = sql;
            using var r = c.ExecuteReader();
            var rows = new List<object[]>();
            while (r.Read())
            {
                var a = new object[r.FieldCount];
                r.GetValues(a);
                rows.Add(a);
            }
            return rows;
        }
    }

    void Load(string dir)
    {
        Db = new SqliteConnection("Data Source=:memory:");
        Db.Open();
        Db.CreateFunction<string, object>("raise_error", m => throw new InvalidOperationException(raised = m ?? "raise_error"));
        Db.CreateFunction("getdate", () => DateText(DateTime.Now));
        Db.CreateFunction("app_name", () => App ?? "");
        Db.CreateFunction("split_has", (string list, object v) =>
            list != null && v is not (null or DBNull) && list.Split(',').Any(x => x.Trim() == Convert.ToString(v, Inv)) ? 1L : 0L);
        // exec_sql(sql, args...): runs SQL text that a caller sends by design (SP_FIND_ID), args bound to ?1, ?2 ...
        Db.CreateFunction("exec_sql", (object[] a) =>
        {
            using var c = Db.CreateCommand();
            c.CommandText = (string)a[0];
            for (int i = 1; i < a.Length; i++) c.Parameters.AddWithValue("?" + i, a[i] ?? DBNull.Value);
            return c.ExecuteScalar();
        });
        foreach (var f in Files(dir, "tables*.sql")) Exec(File.ReadAllText(f));
        foreach (var f in Files(dir, "procedures*.sql"))
            foreach (var block in Regex.Split(File.ReadAllText(f), @"^\s*GO\s*$", IC | RegexOptions.Multiline))
            {
                var m = Regex.Match(block, @"CREATE\s+PROC(EDURE)?\s+(\S+)\s+AS\b", IC);
                if (!m.Success) continue;
                var st = Split(block[(m.Index + m.Length)..]);
                string ret = null;
                // A RETURN is recognised only at the end of the last statement, and its expression
                // is evaluated after every statement has run; in SQL Server, RETURN may appear
                // anywhere and leaves the procedure at once.
                var rm = st.Count > 0 ? Regex.Match(st[^1], @"(^|\n)\s*RETURN\s+([^\n]+?)\s*$", IC) : Match.Empty;
                if (rm.Success)
                {
                    var rest = st[^1][..rm.Index];
                    ret = rm.Groups[2].Value;
                    st.RemoveAt(st.Count - 1);
                    if (!string.IsNullOrWhiteSpace(rest)) st.Add(rest);
                }
                procs[ProcName(m.Groups[2].Value)] = new Proc(st, ret);
            }
    }

    static IEnumerable<string> Files(string dir, string pattern) =>
        Directory.GetFiles(dir, pattern).OrderBy(Path.GetFileName, StringComparer.Ordinal);

    static string ProcName(string n) => Regex.Replace(n.Trim(), @"^\[?dbo\]?\.", "", IC).Replace("[", "").Replace("]", "");

    void Exec(string sql)
    {
        using var c = Db.CreateCommand();
        c.CommandText = sql;
        c.ExecuteNonQuery();
    }

    SqliteCommand Command(string sql, Dictionary<string, object> args)
    {
        var c = Db.CreateCommand();
        c.CommandText = sql;
        foreach (var n in Regex.Matches(sql, @"@\w+").Select(m => m.Value).Distinct())
            c.Parameters.AddWithValue(n, args != null && args.TryGetValue(n, out var v) && v != null ? v : DBNull.Value);
        return c;
    }

    // Runs statements as one request (undone as a whole when one fails) and writes its tokens.
    void Run(BinaryWriter o, List<string> statements, Dictionary<string, object> args, bool proc, string ret = null)
    {
        byte done = proc ? (byte)0xFF : (byte)0xFD;
        lock (gate)
        {
            raised = null;
            // The savepoint undoes the whole request on any error, while SQL Server by default
            // (XACT_ABORT off, no open transaction) keeps the work of statements that finished
            // before the failing one.
            Exec("SAVEPOINT req");
            try
            {
                foreach (var s0 in statements)
                {
                    // SET statements are answered with a DONE token but not run, so SET NOCOUNT ON
                    // and the like change nothing here, unlike SQL Server.
                    if (Regex.IsMatch(s0, @"^\s*SET\s", IC)) { Done(o, done, 1, 0); continue; }
                    var s = Regex.Replace(s0, @"(\s+WITH)?\s*\(\s*NOLOCK\s*\)", " ", IC);
                    // Only a TOP at the very start of a statement becomes LIMIT.
                    s = Regex.Replace(s, @"^\s*SELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+|@\w+)\s*\)?\s+(.*?)\s*$", "SELECT $1$3 LIMIT $2", IC | RegexOptions.Singleline);
                    using var c = Command(s, args);
                    using var r = c.ExecuteReader();
                    if (r.FieldCount > 0 && !Regex.IsMatch(s, @"^\s*SELECT\s+raise_error\s*\(", IC))
                        Done(o, done, 0x11, Result(o, r));
                    else
                    {
                        while (r.Read()) { }
                        Done(o, done, 0x11, Math.Max(0, r.RecordsAffected));
                    }
                }
                object rv = null;
                if (ret != null) { using var c = Command("SELECT " + ret, args); rv = c.ExecuteScalar(); }
                Exec("RELEASE req");
                if (!proc) Done(o, 0xFD, 0, 0);
                else
                {
                    o.Write((byte)0x79); // RETURNSTATUS
                    o.Write(rv is null or DBNull ? 0 : Convert.ToInt32(rv, Inv));
                    Done(o, 0xFE, 0, 0);
                }
            }
            catch (Exception e)
            {
                Exec("ROLLBACK TO req");
                Exec("RELEASE req");
                var msg = raised ?? (e is SqliteException se ? Regex.Replace(se.Message, @"^SQLite Error \d+: '(.*)'\.$", "$1", RegexOptions.Singleline) : e.Message);
                Error(o, msg);
                Done(o, proc ? (byte)0xFE : (byte)0xFD, 2, 0);
            }
        }
    }

    // Writes COLMETADATA and ROWs of one result set; returns the row count.
    static long Result(BinaryWriter o, SqliteDataReader r)
    {
        int n = r.FieldCount;
        var decl = new string[n];
        var rows = new List<object[]>();
        while (r.Read())
        {
            var a = new object[n];
            r.GetValues(a);
            for (int i = 0; i < n; i++)
            {
                if (a[i] is DBNull) a[i] = null;
                if (rows.Count == 0) decl[i] = r.GetDataTypeName(i);
            }
            rows.Add(a);
        }
        if (rows.Count == 0)
            for (int i = 0; i < n; i++)
                try { decl[i] = r.GetDataTypeName(i); } catch (Exception) { }
        var kinds = new Kind[n];
        var max = new bool[n];
        o.Write((byte)0x81);
        o.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            var vals = rows.Select(x => x[i]).ToList();
            kinds[i] = KindOf(decl[i], vals);
            max[i] = vals.Any(v => v is string s && s.Length > 4000 || v is byte[] b && b.Length > 8000);
            o.Write(0); // user type
            o.Write((ushort)1); // nullable
            switch (kinds[i])
            {
                // Integers always go out as 8-byte INTN (bigint) and decimals as 8-byte FLTN
                // (float), where SQL Server describes int or decimal columns with their own types.
                case Kind.Int: o.Write(new byte[] { 0x26, 8 }); break;
                case Kind.Flt: o.Write(new byte[] { 0x6D, 8 }); break;
                case Kind.Bit: o.Write(new byte[] { 0x68, 1 }); break;
                case Kind.Date: o.Write(new byte[] { 0x6F, 8 }); break;
                case Kind.Str: o.Write((byte)0xE7); o.Write((ushort)(max[i] ? 0xFFFF : 8000)); o.Write(Collation); break;
                case Kind.Bin: o.Write((byte)0xA5); o.Write((ushort)(max[i] ? 0xFFFF : 8000)); break;
            }
            BVar(o, r.GetName(i));
        }
        foreach (var row in rows)
        {
            o.Write((byte)0xD1);
            for (int i = 0; i < n; i++) WriteValue(o, kinds[i], max[i], row[i]);
        }
        return rows.Count;
    }

    // Column type: from the declared type when every value fits it, else from the values.
    static Kind KindOf(string decl, List<object> vals)
    {
        var d = (decl ?? "").ToUpperInvariant();
        Kind? k = d.Contains("BOOL") || d == "BIT" ? Kind.Bit
            : d.Contains("DATE") || d.Contains("TIME") ? Kind.Date
            : Regex.IsMatch(d, "DEC|NUM|MONEY|REAL|FLOA|DOUB") ? Kind.Flt
            : d.Contains("INT") ? Kind.Int
            : d.Contains("CHAR") || d.Contains("CLOB") ? Kind.Str
            : null;
        if (vals.All(v => v == null)) return k ?? Kind.Str;
        if (k is Kind c && vals.All(v => Fits(c, v))) return c;
        foreach (var c2 in new[] { Kind.Int, Kind.Flt, Kind.Date, Kind.Bin })
            if (vals.All(v => Fits(c2, v))) return c2;
        return Kind.Str;
    }

    static bool Fits(Kind k, object v) => v == null || k switch
    {
        Kind.Int or Kind.Bit => v is long,
        Kind.Flt => v is long or double,
        Kind.Date => v is string s && ParseDate(s) != null,
        Kind.Bin => v is byte[],
        _ => true,
    };

    static void WriteValue(BinaryWriter o, Kind k, bool max, object v)
    {
        if (k is Kind.Str or Kind.Bin)
        {
            var b = v == null ? null : v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, Inv));
            if (!max) { o.Write((ushort)(b?.Length ?? 0xFFFF)); if (b != null) o.Write(b); return; }
            o.Write(b == null ? ulong.MaxValue : (ulong)b.Length);
            if (b == null) return;
            if (b.Length > 0) { o.Write(b.Length); o.Write(b); }
            o.Write(0);
            return;
        }
        if (v == null) { o.Write((byte)0); return; }
        o.Write((byte)(k == Kind.Bit ? 1 : 8));
        switch (k)
        {
            case Kind.Int: o.Write(Convert.ToInt64(v, Inv)); break;
            case Kind.Flt: o.Write(Convert.ToDouble(v, Inv)); break;
            case Kind.Bit: o.Write((byte)(Convert.ToInt64(v, Inv) != 0 ? 1 : 0)); break;
            case Kind.Date:
                var d = ParseDate((string)v).Value;
                o.Write((d.Date - new DateTime(1900, 1, 1)).Days);
                // Time becomes 1/300-second ticks capped at 25919999, the day's last tick
                // (24*3600*300 - 1), so 23:59:59.999 stays on the same day, while SQL Server
                // rounds it to midnight of the next day.
                o.Write((uint)Math.Min(25919999, Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond)));
                break;
        }
    }

    static DateTime? ParseDate(string s) =>
        s.Length is >= 10 and <= 27 && char.IsDigit(s[0]) && DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out var d) ? d : null;

    static string DateText(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

    // Splits SQL text into statements at top-level ';', dropping comments.
    static List<string> Split(string sql)
    {
        var list = new List<string>();
        var sb = new StringBuilder();
        for (int i = 0; i < sql.Length; i++)
        {
            char c = sql[i];
            char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
            if (c == '-' && next == '-')
            {
                while (i + 1 < sql.Length && sql[i + 1] != '\n') i++;
                sb.Append(' ');
            }
            else if (c == '/' && next == '*')
            {
                int e = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = e < 0 ? sql.Length : e + 1;
                sb.Append(' ');
            }
            else if (c is '\'' or '"' or '[' or '`')
            {
                int e = sql.IndexOf(c == '[' ? ']' : c, i + 1);
                if (e < 0) e = sql.Length - 1;
                sb.Append(sql, i, e - i + 1);
                i = e;
            }
            else if (c == ';')
            {
                list.Add(sb.ToString());
                sb.Clear();
            }
            else sb.Append(c);
        }
        list.Add(sb.ToString());
        return list.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()).ToList();
    }
}
