// Rewrites the T-SQL that EF6 / SqlClient send into PostgreSQL. Token based: identifiers
// keep their exact case ([X] -> "X"), parameters become positional ($1, $2 ...).
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

sealed record PgStatement(string Sql, List<string> Params, bool BigCount, int CurCmd);

static partial class TSql
{
    enum K { Word, Id, Str, Num, Par, Sym, Raw }
    readonly record struct T(K K, string S);

    // EF6's insert that reads back generated columns: INSERT ... SELECT [Id] FROM [dbo].[X] WHERE @@ROWCOUNT > 0
    // AND [Id] = scope_identity(), or AND [Key] = @0 where the key is not the generated column.
    [GeneratedRegex(@"^\s*(INSERT\s.*?)\s*;?\s*SELECT\s+(.*?)\s+FROM\s+\S+(?:\s+AS\s+\w+)?\s+WHERE\s+@@ROWCOUNT\s*>\s*0\s+AND\s+.*?\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex EfInsert();
    [GeneratedRegex(@"\b\w+\.(?=\[)")]
    private static partial Regex AliasPrefix();

    static readonly Dictionary<string, string> Types = new(StringComparer.OrdinalIgnoreCase)
    {
        ["nvarchar"] = "text", ["varchar"] = "text", ["nchar"] = "text", ["char"] = "text", ["ntext"] = "text", ["text"] = "text",
        ["sysname"] = "text", ["xml"] = "text", ["bit"] = "boolean", ["datetime"] = "timestamp", ["datetime2"] = "timestamp",
        ["smalldatetime"] = "timestamp", ["datetimeoffset"] = "timestamptz", ["tinyint"] = "smallint", ["uniqueidentifier"] = "uuid",
        ["varbinary"] = "bytea", ["binary"] = "bytea", ["image"] = "bytea", ["money"] = "numeric(19,4)", ["smallmoney"] = "numeric(10,4)",
    };

    /// <summary>
    /// SCOPE_IDENTITY maps to lastval, which returns the latest sequence value of the whole
    /// session, including one drawn by a trigger. SQL Server's SCOPE_IDENTITY is limited to the
    /// current scope.
    /// </summary>
    static readonly Dictionary<string, string> Functions = new(StringComparer.OrdinalIgnoreCase)
    {
        ["LEN"] = "LENGTH", ["COUNT_BIG"] = "COUNT", ["ISNULL"] = "COALESCE", ["SCOPE_IDENTITY"] = "lastval", ["NEWID"] = "gen_random_uuid",
        ["DB_NAME"] = "current_database",
    };

    static readonly Dictionary<string, string> NoArgFunctions = new(StringComparer.OrdinalIgnoreCase)
    {
        ["GETDATE"] = "LOCALTIMESTAMP", ["SYSDATETIME"] = "LOCALTIMESTAMP", ["GETUTCDATE"] = "(now() AT TIME ZONE 'utc')",
        ["SYSUTCDATETIME"] = "(now() AT TIME ZONE 'utc')",
    };

    public static List<PgStatement> Translate(string tsql, string database)
    {
        var m = EfInsert().Match(tsql);
        if (m.Success) tsql = m.Groups[1].Value + " RETURNING " + AliasPrefix().Replace(m.Groups[2].Value, "");
        var result = new List<PgStatement>();
        var stmt = new List<T>();
        foreach (var t in Lex(tsql).Append(new T(K.Sym, ";")))
        {
            if (t.K != K.Sym || t.S != ";") { stmt.Add(t); continue; }
            // Ignored drops every SET statement other than SET TRANSACTION, so options such as
            // IDENTITY_INSERT or NOCOUNT never reach PostgreSQL as they would reach SQL Server.
            if (stmt.Count > 0 && !Ignored(stmt)) result.Add(Rewrite(stmt, database));
            stmt = [];
        }
        return result;
    }

    static bool Is(this T t, string word) => (t.K == K.Word || t.K == K.Sym) && t.S.Equals(word, StringComparison.OrdinalIgnoreCase);
    static T At(List<T> l, int i) => i >= 0 && i < l.Count ? l[i] : new T(K.Raw, "");

    // Session settings that PostgreSQL does not need (SET NOCOUNT ON, SET ANSI_NULLS ON, USE [db] ...).
    static bool Ignored(List<T> s) => s[0].Is("USE") || (s[0].Is("SET") && !At(s, 1).Is("TRANSACTION"));

    static PgStatement Rewrite(List<T> t, string database)
    {
        var o = new List<T>();
        if (t[0].Is("IF") && At(t, 1).Is("db_id"))   // EF's Database.Exists: every catalog name maps to this PostgreSQL database
            return Emit([new T(K.Raw, "SELECT 1")], false);
        var limits = new Dictionary<int, List<T>>();
        int depth = 0;
        bool bigCount = false;
        void Flush(int d) { if (limits.Remove(d, out var l)) { o.Add(new T(K.Word, "LIMIT")); o.AddRange(l); } }
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            var next = At(t, i + 1);
            if ((x.Is("dbo") || (x.K == K.Id && x.S.Equals("dbo", StringComparison.OrdinalIgnoreCase))) && next.Is(".")) { i++; continue; }
            if (x.Is("sys") && next.Is(".") && At(t, i + 2).Is("databases"))
            {
                // This replacement for sys.databases has only a name column, listing master, every
                // PostgreSQL database and the login's database. SQL Server's view has many more
                // columns.
                o.Add(new T(K.Raw, $"(SELECT 'master'::text AS name UNION SELECT datname::text FROM pg_database UNION SELECT '{database.Replace("'", "''")}')"));
                i += 2; continue;
            }
            if (x.Is("INFORMATION_SCHEMA") && next.Is(".") && At(t, i + 2).Is("TABLES"))
            {   // EF's "do the model's tables exist" probe: tables of the public schema, presented as dbo
                o.Add(new T(K.Raw, "(SELECT 'dbo'::text AS table_schema, table_name::text AS table_name, table_type::text AS table_type " +
                    "FROM information_schema.tables WHERE table_schema = 'public')"));
                i += 2; continue;
            }
            if (x.Is("+") && (At(o, o.Count - 1).K == K.Str || next.K == K.Str)) x = new T(K.Sym, "||");   // string concatenation
            if (x.Is("SELECT"))
            {
                o.Add(x);
                if (next.Is("DISTINCT")) { o.Add(next); i++; }
                if (At(t, i + 1).Is("TOP"))
                {   // TOP (n) -> LIMIT (n) at the end of this SELECT (before the parenthesis closing it)
                    i += 2;
                    var lim = new List<T> { t[i] };
                    if (t[i].Is("("))
                        for (int d = 1; d > 0;) { var y = t[++i]; lim.Add(y); d += y.Is("(") ? 1 : y.Is(")") ? -1 : 0; }
                    limits[depth] = lim;
                }
                continue;
            }
            if (x.Is("(")) depth++;
            if (x.Is(")")) { Flush(depth); depth--; }
            if (x.Is("CONVERT") && next.Is("("))
            {   // CONVERT(type, expr[, style]) -> CAST(expr AS type); date-only styles (TruncateTime) -> via date
                var args = Args(t, i + 1, out int close);
                var expr = t.GetRange(args[1].Start, args[1].Len);
                var type = t.GetRange(args[0].Start, args[0].Len);
                // Only the listed date styles change the result. Any other style argument is
                // dropped, while SQL Server would use it to format the output.
                if (args.Count > 2 && Types.GetValueOrDefault(type[0].S) == "text" && t[args[2].Start].S is "23" or "101" or "102" or "103" or "111" or "112")
                    expr = [new(K.Word, "CAST"), new(K.Sym, "("), .. expr, new(K.Word, "AS"), new(K.Word, "date"), new(K.Sym, ")")];
                t.RemoveRange(i, close - i + 1);
                t.InsertRange(i, [new(K.Word, "CAST"), new(K.Sym, "("), .. expr, new(K.Word, "AS"), .. type, new(K.Sym, ")")]);
                i--; continue;
            }
            if (x.K == K.Word && next.Is("("))
            {
                if (x.S.Equals("COUNT_BIG", StringComparison.OrdinalIgnoreCase)) bigCount = true;
                if (x.Is("serverproperty") && At(t, i + 3).Is(")"))
                {   // EF's probe serverproperty('EngineEdition'): answer "Standard" (not Azure)
                    // Every other property gives NULL here, while SQL Server returns values for
                    // the properties it knows, such as ProductVersion.
                    o.Add(new T(K.Raw, At(t, i + 2).S.Contains("EngineEdition", StringComparison.OrdinalIgnoreCase) ? "3" : "NULL"));
                    i += 3; continue;
                }
                if (NoArgFunctions.TryGetValue(x.S, out var f0) && At(t, i + 2).Is(")")) { o.Add(new T(K.Raw, f0)); i += 2; continue; }
                if (Functions.TryGetValue(x.S, out var f)) x = new T(K.Word, f);
            }
            if (x.K == K.Word && At(o, o.Count - 1).Is("AS") && Types.TryGetValue(x.S, out var pgType))
            {   // CAST(x AS nvarchar(max)) -> CAST(x AS text), bit -> boolean ...
                o.Add(new T(K.Raw, pgType));
                // The length or precision in parentheses is skipped, so CAST(x AS nvarchar(10))
                // does not cut the value to ten characters as SQL Server would.
                if (next.Is("(")) while (!t[++i].Is(")")) { }
                continue;
            }
            if (x.Is("@@IDENTITY")) x = new T(K.Raw, "lastval()");
            if (x.Is("@@VERSION")) x = new T(K.Raw, "version()");
            if (x.Is("LIKE")) x = new T(K.Word, "ILIKE");   // SQL Server's default collation is case-insensitive
            o.Add(x);
            if (x.Is("INSERT") && !next.Is("INTO")) o.Add(new T(K.Word, "INTO"));
            if (x.Is("DELETE") && !next.Is("FROM")) o.Add(new T(K.Word, "FROM"));
        }
        Flush(0);
        foreach (var d in limits.Keys.ToList()) Flush(d);
        BitComparisons(o);
        return Emit(o, bigCount);
    }

    // The top-level arguments (token ranges) of the call whose "(" is at index open.
    static List<(int Start, int Len)> Args(List<T> t, int open, out int close)
    {
        var args = new List<(int, int)>();
        int start = open + 1, depth = 0;
        for (int i = open; i < t.Count; i++)
        {
            if (t[i].Is("(")) depth++;
            else if (t[i].Is(")") && --depth == 0) { args.Add((start, i - start)); close = i; return args; }
            else if (t[i].Is(",") && depth == 1) { args.Add((start, i - start)); start = i + 1; }
        }
        throw new FormatException("Unbalanced parentheses");
    }

    // "[IsEnabled] = 1" compares a boolean column with an integer: compare "IsEnabled"::int instead.
    // (A no-op for integer columns; EF writes decimal/float constants as casts, never as bare 0/1.)
    static void BitComparisons(List<T> o)
    {
        for (int k = 1; k + 1 < o.Count; k++)
        {
            if (!(o[k].Is("=") || o[k].Is("<>") || o[k].Is("!="))) continue;
            if (o[k + 1].K == K.Num && o[k + 1].S is "0" or "1" && o[k - 1].K == K.Id && !At(o, k + 2).Is("."))
                o.Insert(k, new T(K.Raw, "::int"));
            else if (o[k - 1].K == K.Num && o[k - 1].S is "0" or "1" && o[k + 1].K == K.Id)
            {
                int e = k + 1;
                while (At(o, e + 1).Is(".") && At(o, e + 2).K == K.Id) e += 2;
                o.Insert(e + 1, new T(K.Raw, "::int"));
            }
        }
    }

    static PgStatement Emit(List<T> o, bool bigCount)
    {
        var sb = new StringBuilder();
        var names = new List<string>();
        T prev = new(K.Raw, "(");
        foreach (var x in o)
        {
            if (!(x.Is(".") || x.Is(",") || x.Is(")") || prev.Is(".") || prev.Is("(") || x.S == "::int")) sb.Append(' ');
            switch (x.K)
            {
                case K.Id: sb.Append('"').Append(x.S.Replace("\"", "\"\"")).Append('"'); break;
                case K.Par:
                    int n = names.FindIndex(p => p.Equals(x.S, StringComparison.OrdinalIgnoreCase));
                    if (n < 0) { names.Add(x.S); n = names.Count - 1; }
                    sb.Append('$').Append(n + 1);
                    break;
                default: sb.Append(x.S); break;
            }
            prev = x;
        }
        var first = o.FirstOrDefault(x => x.K == K.Word).S?.ToUpperInvariant();
        int cmd = first switch { "SELECT" or "WITH" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
        return new PgStatement(sb.ToString().Trim(), names, bigCount, cmd);
    }

    static List<T> Lex(string s)
    {
        var l = new List<T>();
        int i = 0;
        bool At(int p, char c) => p < s.Length && s[p] == c;
        bool IdChar(int p) => p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] is '_' or '$' or '#' or '@');
        while (i < s.Length)
        {
            char c = s[i];
            int j = i + 1;
            if (char.IsWhiteSpace(c)) { }
            else if (c == '-' && At(j, '-')) { j = s.IndexOf('\n', j); if (j < 0) j = s.Length; }
            else if (c == '/' && At(j, '*')) { j = s.IndexOf("*/", j + 1, StringComparison.Ordinal); j = j < 0 ? s.Length : j + 2; }
            else if (c is '[' or '"')
            {
                char close = c == '[' ? ']' : '"';
                var sb = new StringBuilder();
                for (; j < s.Length; j++)
                {
                    if (s[j] == close) { if (At(j + 1, close)) { sb.Append(close); j++; continue; } j++; break; }
                    sb.Append(s[j]);
                }
                l.Add(new T(K.Id, sb.ToString()));
            }
            else if (c == '\'' || (c is 'N' or 'n' && At(j, '\'')))
            {
                int start = c == '\'' ? i : j;
                for (j = start + 1; j < s.Length; j++)
                    if (s[j] == '\'') { if (At(j + 1, '\'')) j++; else { j++; break; } }
                l.Add(new T(K.Str, s[start..j]));
            }
            else if (c == '@')
            {
                while (IdChar(j)) j++;
                l.Add(At(i + 1, '@') ? new T(K.Word, s[i..j]) : new T(K.Par, s[(i + 1)..j]));
            }
            else if (char.IsDigit(c) || (c == '.' && j < s.Length && char.IsDigit(s[j])))
            {
                while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.' || ((s[j] is 'e' or 'E') && j + 1 < s.Length && (char.IsDigit(s[j + 1]) || s[j + 1] is '-' or '+')))) j += s[j] is 'e' or 'E' ? 2 : 1;
                l.Add(new T(K.Num, s[i..j]));
            }
            else if (char.IsLetter(c) || c is '_' or '#')
            {
                while (IdChar(j)) j++;
                l.Add(new T(K.Word, s[i..j]));
            }
            else
            {
                if (j < s.Length && (s[i..(j + 1)] is "<>" or "<=" or ">=" or "!=" or "!<" or "!>" or "::")) j++;
                l.Add(new T(K.Sym, s[i..j]));
            }
            i = j;
        }
        return l;
    }
}
