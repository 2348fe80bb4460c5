// Executes TDS requests (SQL batch, RPC, transaction manager) on one PostgreSQL connection.
// All MARS sessions of a client connection share this object, its connection and its transaction.
using System.Data;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;
using static SqlServerStandIn.TdsWriter;

namespace SqlServerStandIn;

sealed class Backend(string connectionString) : IDisposable
{
    public static readonly bool Log = Environment.GetEnvironmentVariable("TDS_LOG") == "1";
    const byte DoneToken = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    readonly SemaphoreSlim _lock = new(1, 1);
    readonly HashSet<string> _savepoints = new(StringComparer.OrdinalIgnoreCase);
    NpgsqlConnection? _pg;
    ulong _tx, _txCounter;
    public string Database = "master";

    public async Task OpenAsync()
    {
        _pg?.Dispose();
        _tx = 0;
        _savepoints.Clear();
        _pg = new NpgsqlConnection(connectionString);
        await _pg.OpenAsync();
    }

    public void Dispose()
    {
        _lock.Wait(TimeSpan.FromSeconds(30));   // let a running request finish first
        _pg?.Dispose();
    }

    /// <summary>Handles one client message and returns the token stream to send back.</summary>
    public async Task<byte[]> HandleAsync(byte type, byte status, byte[] data)
    {
        var w = new TdsWriter();
        if (type == 6) { w.Done(DoneToken, Attn); return w.ToArray(); }   // attention: requests run to completion anyway
        await _lock.WaitAsync();
        try
        {
            if (_pg is not { State: ConnectionState.Open }) await OpenAsync();
            // Only an open transaction is rolled back here. SQL Server's connection reset also
            // drops temporary tables and restores session settings, which this stub leaves as they
            // are.
            if ((status & 0x08) != 0 && _tx != 0) { _tx = 0; await Exec("ROLLBACK"); }   // RESETCONNECTION from the client's pool
            var r = new TdsReader(data);
            r.Skip((int)new TdsReader(data).U32());   // ALL_HEADERS (transaction descriptor: one shared transaction anyway)
            switch (type)
            {
                case 1: w.Done(DoneToken, await RunSql(w, r.Utf16(r.Remaining), [], DoneToken) ? 0 : Error); break;
                case 3: await Rpc(w, r); break;
                case 14: await TransactionManager(w, r); break;
                default: throw new NotSupportedException($"Unsupported TDS message type {type}");
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"tds: {e}");
            w = new TdsWriter();
            w.ErrorToken(e.Message);
            w.Done(DoneToken, Error);
        }
        finally { _lock.Release(); }
        return w.ToArray();
    }

    record Param(string Name, byte Status, TypeInfo Type, object? Value);

    async Task Rpc(TdsWriter w, TdsReader r)
    {
        while (r.Remaining > 0)
        {
            int nameLen = r.U16();
            string? name = nameLen == 0xFFFF ? null : r.Utf16(nameLen * 2);
            int procId = name == null ? r.U16() : 0;
            r.U16(); // option flags
            var ps = new List<Param>();
            while (r.Remaining > 0 && r.Peek() is not (0x80 or 0xFE or 0xFF))
            {
                var pn = r.BVar();
                var st = r.U8();
                var ti = TdsTypes.ReadTypeInfo(r);
                ps.Add(new Param(pn, st, ti, TdsTypes.ReadValue(r, ti)));
            }
            if (r.Remaining > 0) r.U8();   // batch separator
            bool ok;
            if (procId == 10 || (name?.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase) ?? false))
                ok = await RunSql(w, (string)ps[0].Value!, ps.Skip(2).ToDictionary(p => p.Name.TrimStart('@'), StringComparer.OrdinalIgnoreCase), DoneInProc);
            else if (name == null)
            {
                // Every system procedure sent by id other than sp_executesql, such as sp_prepare
                // or sp_execute, gets this error. SQL Server runs them.
                w.ErrorToken($"Unsupported system procedure (id {procId})");
                ok = false;
            }
            else
            {   // stored procedure -> PostgreSQL function of the same (lowercased) name, named notation
                var fn = name.Split('.')[^1].Trim('[', ']').ToLowerInvariant();
                var args = new List<string>();
                var pgParams = new List<NpgsqlParameter>();
                // A parameter whose value is null is left out, so the function's own default
                // applies, whereas SQL Server passes NULL to the procedure. No RETURNVALUE tokens
                // are written, so output parameters come back unset.
                foreach (var p in ps.Where(p => p.Value != null && (p.Status & 0x02) == 0))
                {
                    pgParams.Add(ToNpgsql(p, loose: true));
                    args.Add($"\"{p.Name.TrimStart('@').ToLowerInvariant()}\" => ${pgParams.Count}");
                }
                ok = await Run(w, $"SELECT * FROM \"{fn}\"({string.Join(", ", args)})", pgParams, false, 0, DoneInProc);
            }
            // The status is 0 on success and -6 on failure. SQL Server sends the value of the
            // procedure's own RETURN statement instead.
            w.U8(0x79); w.I32(ok ? 0 : -6);   // RETURNSTATUS
            w.Done(DoneProc, (ok ? 0 : Error) | (r.Remaining > 0 ? More : 0));
        }
    }

    static NpgsqlParameter ToNpgsql(Param p, bool loose = false)
    {
        var ti = p.Type;
        if (loose)   // function arguments: untyped text, so PostgreSQL converts them to the function's declared types
            return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = p.Value switch
            {
                DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture),
                bool b => b ? "true" : "false",
                byte[] b => "\\x" + Convert.ToHexString(b),
                _ => Convert.ToString(p.Value, CultureInfo.InvariantCulture),
            } };
        var type = ti.Type switch
        {
            0x26 or 0x30 or 0x34 or 0x38 or 0x7F => ti.Len <= 2 ? NpgsqlDbType.Smallint : ti.Len == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Bigint,
            0x32 or 0x68 => NpgsqlDbType.Boolean,
            0x3B or 0x3E or 0x6D => ti.Len == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double,
            0x37 or 0x3F or 0x6A or 0x6C or 0x3C or 0x6E or 0x7A => NpgsqlDbType.Numeric,
            0x3A or 0x3D or 0x6F or 0x2A => NpgsqlDbType.Timestamp,
            0x28 => NpgsqlDbType.Date,
            0x29 => NpgsqlDbType.Time,
            0x2B => NpgsqlDbType.TimestampTz,
            0x24 => NpgsqlDbType.Uuid,
            0xA5 or 0xAD => NpgsqlDbType.Bytea,
            0xF3 => NpgsqlDbType.Json,
            0x1F => NpgsqlDbType.Unknown,
            _ => NpgsqlDbType.Text,
        };
        return new NpgsqlParameter { NpgsqlDbType = type, Value = p.Value ?? DBNull.Value };
    }

    /// <summary>Runs a T-SQL batch; false (after an ERROR token) if a statement failed.</summary>
    async Task<bool> RunSql(TdsWriter w, string tsql, Dictionary<string, Param> prms, byte doneToken)
    {
        foreach (var st in TSql.Translate(tsql, Database))
        {
            var ps = new List<NpgsqlParameter>();
            foreach (var n in st.Params)
            {
                if (!prms.TryGetValue(n, out var p)) { w.ErrorToken($"Must declare the scalar variable \"@{n}\".", 137, 15); return false; }
                ps.Add(ToNpgsql(p));
            }
            if (!await Run(w, st.Sql, ps, st.BigCount, st.CurCmd, doneToken)) return false;
        }
        return true;
    }

    /// <summary>Runs one PostgreSQL statement, fully buffering its results into the token stream.</summary>
    async Task<bool> Run(TdsWriter w, string sql, List<NpgsqlParameter> ps, bool bigCount, int curCmd, byte doneToken)
    {
        if (Log) Console.Error.WriteLine($"pg: {sql}  [{string.Join(", ", ps.Select(p => p.Value is string s && s.Length > 80 ? s[..80] + "…" : p.Value))}]");
        long mark = w.Length;
        bool savepoint = _tx != 0;   // keep SQL Server semantics: a failed statement does not abort the transaction
        try
        {
            if (savepoint) await Exec("SAVEPOINT tds_statement");
            await using var cmd = new NpgsqlCommand(sql, _pg);
            cmd.Parameters.AddRange(ps.ToArray());
            long count = 0;
            bool rows = false;
            await using (var rd = await cmd.ExecuteReaderAsync())
            {
                do
                {
                    if (rd.FieldCount == 0 || rd.GetDataTypeName(0) == "void") continue;
                    count = await WriteResult(w, rd, bigCount);
                    rows = true;
                } while (await rd.NextResultAsync());
                if (!rows) count = Math.Max(0, rd.RecordsAffected);
            }
            if (savepoint) await Exec("RELEASE SAVEPOINT tds_statement");
            w.Done(doneToken, More | (curCmd != 0 ? Count : 0), curCmd, count);
            return true;
        }
        catch (Exception e)
        {
            if (Log || e is not PostgresException) Console.Error.WriteLine($"pg error: {e.Message}\n  in: {sql}");
            w.Truncate(mark);
            if (savepoint && _pg!.State == ConnectionState.Open)
                try { await Exec("ROLLBACK TO SAVEPOINT tds_statement"); } catch (Exception) { }
            var pe = e as PostgresException;
            // Only these six PostgreSQL states map to SQL Server error numbers. Every other
            // failure reports 50000, whereas SQL Server gives each error its own number.
            int number = pe?.SqlState switch { "42P01" => 208, "42703" => 207, "23505" => 2627, "23503" => 547, "23502" => 515, "22012" => 8134, _ => 50000 };
            w.ErrorToken(pe?.MessageText ?? e.Message, number);
            return false;
        }
    }

    static async Task<long> WriteResult(TdsWriter w, NpgsqlDataReader rd, bool bigCount)
    {
        var schema = await rd.GetColumnSchemaAsync();
        var rows = new List<object?[]>();
        while (await rd.ReadAsync())
        {
            var v = new object[rd.FieldCount];
            rd.GetValues(v);
            rows.Add(v);
        }
        var cols = new (string, char, int)[rd.FieldCount];
        for (int i = 0; i < cols.Length; i++)
        {
            var t = rd.GetFieldType(i);
            char kind = t == typeof(int) ? 'i' : t == typeof(long) ? (bigCount ? 'l' : 'i') : t == typeof(short) || t == typeof(byte) ? 's'
                : t == typeof(uint) ? 'l' : t == typeof(bool) ? 'b' : t == typeof(decimal) ? 'd' : t == typeof(double) ? 'f' : t == typeof(float) ? 'r'
                : t == typeof(DateTime) ? 't' : t == typeof(byte[]) ? 'x' : t == typeof(Guid) ? 'g' : 'n';
            int scale = kind != 'd' ? 0 : schema[i].NumericScale ?? rows.Select(r => r[i] is decimal d ? d.Scale : 0).DefaultIfEmpty(0).Max();
            var name = rd.GetName(i);
            cols[i] = (name == "?column?" ? "" : name, kind, Math.Min(scale, 28));
        }
        w.ColMetadata(cols);
        foreach (var row in rows) w.Row(row, cols);
        return rows.Count;
    }

    async Task TransactionManager(TdsWriter w, TdsReader r)
    {
        int request = r.U16();
        try
        {
            switch (request)
            {
                case 5: await Begin(w, r.U8()); break;   // TM_BEGIN_XACT: isolation level, name
                case 7: case 8:                          // TM_COMMIT_XACT / TM_ROLLBACK_XACT: name, flags [, isolation, name]
                    var name = r.BVar();
                    int flags = r.Remaining > 0 ? r.U8() : 0;
                    if (request == 8 && _savepoints.Contains(name)) await Exec($"ROLLBACK TO SAVEPOINT \"{name}\"");
                    else
                    {
                        var old = _tx;
                        _tx = 0;
                        _savepoints.Clear();
                        await Exec(request == 7 ? "COMMIT" : "ROLLBACK");
                        w.EnvChange((byte)(request == 7 ? 9 : 10), [], BitConverter.GetBytes(old));
                    }
                    if ((flags & 1) != 0) await Begin(w, r.U8());
                    break;
                case 9:                                  // TM_SAVE_XACT
                    var sp = r.BVar();
                    await Exec($"SAVEPOINT \"{sp}\"");
                    _savepoints.Add(sp);
                    break;
                default: throw new NotSupportedException($"Unsupported transaction manager request {request}");
            }
            w.Done(DoneToken, 0);
        }
        catch (Exception e)
        {
            w.ErrorToken(e is PostgresException pe ? pe.MessageText : e.Message);
            w.Done(DoneToken, Error);
        }
    }

    async Task Begin(TdsWriter w, int isolation)
    {
        await Exec("BEGIN" + isolation switch
        {
            1 => " ISOLATION LEVEL READ UNCOMMITTED", 3 or 5 => " ISOLATION LEVEL REPEATABLE READ", 4 => " ISOLATION LEVEL SERIALIZABLE", _ => "",
        });
        _tx = ++_txCounter;
        w.EnvChange(8, BitConverter.GetBytes(_tx), []);
    }

    async Task Exec(string sql)
    {
        if (Log) Console.Error.WriteLine($"pg: {sql}");
        await using var cmd = new NpgsqlCommand(sql, _pg);
        await cmd.ExecuteNonQueryAsync();
    }
}
