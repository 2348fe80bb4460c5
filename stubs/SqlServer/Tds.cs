// TDS wire primitives: a reader for client messages (incl. RPC parameter values and
// table-valued parameters) and a writer for server token streams (MS-TDS 7.4).
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;
using System.Text.Json;

namespace SqlServerStandIn;

sealed class TdsReader(byte[] buf, int pos = 0)
{
    int _p = pos;
    public int Remaining => buf.Length - _p;
    public byte Peek() => buf[_p];
    public ReadOnlySpan<byte> Span(int n) { var s = buf.AsSpan(_p, n); _p += n; return s; }
    public byte[] Bytes(int n) => Span(n).ToArray();
    public void Skip(int n) => _p += n;
    public byte U8() => buf[_p++];
    public ushort U16() => BinaryPrimitives.ReadUInt16LittleEndian(Span(2));
    public uint U32() => BinaryPrimitives.ReadUInt32LittleEndian(Span(4));
    public ulong U64() => BinaryPrimitives.ReadUInt64LittleEndian(Span(8));
    public string Utf16(int bytes) => Encoding.Unicode.GetString(Span(bytes));
    public string BVar() => Utf16(U8() * 2);

    // Partially length-prefixed bytes: 8-byte total length (all ones = NULL), then chunks ending with a 0 chunk.
    public byte[]? Plp()
    {
        if (U64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint n; (n = U32()) != 0;) ms.Write(Span((int)n));
        return ms.ToArray();
    }
}

/// <summary>TYPE_INFO of a parameter or TVP column.</summary>
sealed record TypeInfo(byte Type, int Len, byte Prec = 0, byte Scale = 0);

static class TdsTypes
{
    static readonly DateTime Epoch1900 = new(1900, 1, 1);

    public static TypeInfo ReadTypeInfo(TdsReader r)
    {
        byte t = r.U8();
        switch (t)
        {
            case 0x1F: return new(t, 0);                       // NULLTYPE
            case 0x30: case 0x32: return new(t, 1);            // tinyint, bit
            case 0x34: return new(t, 2);                       // smallint
            case 0x38: case 0x3A: case 0x3B: case 0x7A: return new(t, 4); // int, smalldatetime, real, smallmoney
            case 0x3C: case 0x3D: case 0x3E: case 0x7F: return new(t, 8); // money, datetime, float, bigint
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: return new(t, r.U8());
            case 0x37: case 0x3F: case 0x6A: case 0x6C: return new(t, r.U8(), r.U8(), r.U8()); // decimal/numeric
            case 0x28: return new(t, 3);                       // date
            case 0x29: case 0x2A: case 0x2B: return new(t, 0, 0, r.U8()); // time, datetime2, datetimeoffset
            case 0xA5: case 0xAD: return new(t, r.U16());      // varbinary, binary
            // The collation bytes are skipped, so char and varchar values are later decoded as
            // Latin1 whatever collation the client sent; SQL Server decodes them with the code
            // page of that collation.
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: { var ti = new TypeInfo(t, r.U16()); r.Skip(5); return ti; } // (n)(var)char + collation
            case 0xF3: r.BVar(); r.BVar(); r.BVar(); return new(t, 0);   // table-valued parameter type name
            // Types outside this list, such as xml, sql_variant, text, ntext and image, throw
            // NotSupportedException in this stub, whereas SQL Server accepts them as RPC
            // parameters.
            default: throw new NotSupportedException($"Unsupported parameter type 0x{t:X2}");
        }
    }

    /// <summary>Reads one value as a .NET object (null for NULL). TVPs become a JSON array of row arrays.</summary>
    public static object? ReadValue(TdsReader r, TypeInfo ti)
    {
        switch (ti.Type)
        {
            case 0x1F: return null;
            case 0x30: case 0x32: case 0x34: case 0x38: case 0x3A: case 0x3B: case 0x7A: case 0x3C: case 0x3D: case 0x3E: case 0x7F:
                return Decode(ti, r.Span(ti.Len));
            case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                byte[]? b;
                if (ti.Len == 0xFFFF) b = r.Plp();
                else { int n = r.U16(); b = n == 0xFFFF ? null : r.Bytes(n); }
                if (b == null) return null;
                return ti.Type switch { 0xE7 or 0xEF => Encoding.Unicode.GetString(b), 0xA7 or 0xAF => Encoding.Latin1.GetString(b), _ => b };
            case 0xF3: return ReadTvp(r);
            default:
                int len = r.U8();
                return len == 0 ? null : Decode(ti, r.Span(len));
        }
    }

    static object Decode(TypeInfo ti, ReadOnlySpan<byte> b)
    {
        switch (ti.Type)
        {
            case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                return b.Length switch { 1 => (short)b[0], 2 => BinaryPrimitives.ReadInt16LittleEndian(b), 4 => BinaryPrimitives.ReadInt32LittleEndian(b), _ => BinaryPrimitives.ReadInt64LittleEndian(b) };
            case 0x32: case 0x68: return b[0] != 0;
            case 0x3B: case 0x3E: case 0x6D:
                return b.Length == 4 ? BinaryPrimitives.ReadSingleLittleEndian(b) : BinaryPrimitives.ReadDoubleLittleEndian(b);
            case 0x7A: case 0x3C: case 0x6E:
                return b.Length == 4 ? BinaryPrimitives.ReadInt32LittleEndian(b) / 10000m
                    : (((long)BinaryPrimitives.ReadInt32LittleEndian(b) << 32) | BinaryPrimitives.ReadUInt32LittleEndian(b[4..])) / 10000m;
            case 0x3A: case 0x3D: case 0x6F:
                return b.Length == 4
                    ? Epoch1900.AddDays(BinaryPrimitives.ReadUInt16LittleEndian(b)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(b[2..]))
                    : Epoch1900.AddDays(BinaryPrimitives.ReadInt32LittleEndian(b)).AddTicks(BinaryPrimitives.ReadUInt32LittleEndian(b[4..]) * 100000L / 3);
            case 0x37: case 0x3F: case 0x6A: case 0x6C:
                {
                    var m = new byte[16];
                    b[1..].CopyTo(m);
                    return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), b[0] == 0, ti.Scale);
                }
            case 0x24: return new Guid(b);
            case 0x28: return DateTime.MinValue.AddDays(UInt(b));
            case 0x29: return TimeSpan.FromTicks(TimeTicks(b, ti.Scale));
            case 0x2A: return DateTime.MinValue.AddDays(UInt(b[^3..])).AddTicks(TimeTicks(b[..^3], ti.Scale));
            // The two trailing offset bytes are dropped and a UTC DateTime is returned, so the
            // client's offset is lost; SQL Server keeps it in the datetimeoffset value.
            case 0x2B: return DateTime.SpecifyKind(DateTime.MinValue.AddDays(UInt(b[^5..^2])).AddTicks(TimeTicks(b[..^5], ti.Scale)), DateTimeKind.Utc);
            default: throw new NotSupportedException($"Unsupported parameter type 0x{ti.Type:X2}");
        }
    }

    static long UInt(ReadOnlySpan<byte> b) { long v = 0; for (int i = b.Length - 1; i >= 0; i--) v = (v << 8) | b[i]; return v; }
    static long TimeTicks(ReadOnlySpan<byte> b, int scale) { long v = UInt(b); for (int i = scale; i < 7; i++) v *= 10; return v; }

    // TVP: column metadata, optional ordering tokens, end token, rows (0x01 + values), end token.
    static string? ReadTvp(TdsReader r)
    {
        int count = r.U16();
        var cols = new List<(ushort Flags, TypeInfo Ti)>();
        for (int i = 0; count != 0xFFFF && i < count; i++)
        {
            r.U32();
            var flags = r.U16();
            cols.Add((flags, ReadTypeInfo(r)));
            r.BVar();
        }
        for (byte tok; (tok = r.U8()) != 0;) r.Skip(r.U16() * (tok == 0x10 ? 3 : 2));
        var ms = new MemoryStream();
        using (var j = new Utf8JsonWriter(ms))
        {
            j.WriteStartArray();
            while (r.U8() == 0x01)
            {
                j.WriteStartArray();
                foreach (var (flags, ti) in cols) WriteJson(j, (flags & 0x200) != 0 ? null : ReadValue(r, ti));
                j.WriteEndArray();
            }
            j.WriteEndArray();
        }
        return count == 0xFFFF ? null : Encoding.UTF8.GetString(ms.ToArray());
    }

    static void WriteJson(Utf8JsonWriter j, object? v)
    {
        switch (v)
        {
            case null: j.WriteNullValue(); break;
            case bool b: j.WriteBooleanValue(b); break;
            case short or int or long: j.WriteNumberValue(Convert.ToInt64(v)); break;
            case decimal d: j.WriteNumberValue(d); break;
            case float or double: j.WriteNumberValue(Convert.ToDouble(v)); break;
            case DateTime d: j.WriteStringValue(d.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture)); break;
            case byte[] b: j.WriteStringValue(Convert.ToBase64String(b)); break;
            default: j.WriteStringValue(Convert.ToString(v, CultureInfo.InvariantCulture)); break;
        }
    }
}

sealed class TdsWriter
{
    readonly MemoryStream _s = new();
    // SQL_Latin1_General_CP1_CI_AS
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];

    public long Length => _s.Length;
    public void Truncate(long n) => _s.SetLength(n);
    public byte[] ToArray() => _s.ToArray();
    public void U8(int v) => _s.WriteByte((byte)v);
    public void U16(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); _s.Write(b); }
    public void I32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); _s.Write(b); }
    public void I64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); _s.Write(b); }
    public void Bytes(ReadOnlySpan<byte> b) => _s.Write(b);
    public void BVar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void BVarBytes(byte[] b) { U8(b.Length); Bytes(b); }

    /// <summary>A token with a 2-byte length prefix (ENVCHANGE, LOGINACK, ERROR ...).</summary>
    public void Token(byte token, Action<TdsWriter> body)
    {
        var t = new TdsWriter();
        body(t);
        U8(token); U16((int)t.Length); Bytes(t.ToArray());
    }

    public const int More = 0x1, Error = 0x2, Count = 0x10, Attn = 0x20;
    public void Done(byte token, int status, int curCmd = 0, long count = 0) { U8(token); U16(status); U16(curCmd); I64(count); }

    public void EnvChange(byte type, string newV, string oldV) => Token(0xE3, t => { t.U8(type); t.BVar(newV); t.BVar(oldV); });
    public void EnvChange(byte type, byte[] newV, byte[] oldV) => Token(0xE3, t => { t.U8(type); t.BVarBytes(newV); t.BVarBytes(oldV); });

    public void ErrorToken(string msg, int number = 50000, byte cls = 16) => Token(0xAA, t =>
    {
        // State and line number are fixed at 1, the procedure name is empty and the server name is
        // constant; SQL Server reports the actual state, line, procedure and server of the error.
        t.I32(number); t.U8(1); t.U8(cls); t.UsVar(msg); t.BVar("SqlServerStandIn"); t.BVar(""); t.I32(1);
    });

    // ---- result sets ----
    // Column kinds: i=int, l=bigint, s=smallint, b=bit, d=decimal, f=float, r=real, t=datetime2, x=varbinary(max), g=guid, n=nvarchar(max)
    public void ColMetadata(IReadOnlyList<(string Name, char Kind, int Scale)> cols)
    {
        U8(0x81); U16(cols.Count);
        foreach (var (name, kind, scale) in cols)
        {
            // Every column goes out as nullable with user type 0, decimals always with precision
            // 38, datetime2 always with scale 7, and text and binary as (max) types; SQL Server
            // describes each column with its declared type, length, scale and nullability.
            I32(0); U16(0x0001); // user type, flags: nullable
            switch (kind)
            {
                case 'i': U8(0x26); U8(4); break;
                case 'l': U8(0x26); U8(8); break;
                case 's': U8(0x26); U8(2); break;
                case 'b': U8(0x68); U8(1); break;
                case 'd': U8(0x6A); U8(17); U8(38); U8(scale); break;
                case 'f': U8(0x6D); U8(8); break;
                case 'r': U8(0x6D); U8(4); break;
                case 't': U8(0x2A); U8(7); break;
                case 'g': U8(0x24); U8(16); break;
                case 'x': U8(0xA5); U16(0xFFFF); break;
                default: U8(0xE7); U16(0xFFFF); Bytes(Collation); break;
            }
            BVar(name);
        }
    }

    public void Row(object?[] values, IReadOnlyList<(string Name, char Kind, int Scale)> cols)
    {
        U8(0xD1);
        for (int i = 0; i < values.Length; i++)
        {
            var v = values[i] is DBNull ? null : values[i];
            var (_, kind, scale) = cols[i];
            if (v == null) { if (kind is 'x' or 'n') I64(-1); else U8(0); continue; }
            switch (kind)
            {
                case 'i': U8(4); I32(Convert.ToInt32(v)); break;
                case 'l': U8(8); I64(Convert.ToInt64(v)); break;
                case 's': U8(2); U16(Convert.ToInt16(v)); break;
                case 'b': U8(1); U8((bool)v ? 1 : 0); break;
                case 'f': U8(8); I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); break;
                case 'r': U8(4); I32(BitConverter.SingleToInt32Bits(Convert.ToSingle(v))); break;
                case 'g': U8(16); Bytes(((Guid)v).ToByteArray()); break;
                case 'd': Decimal((decimal)v, scale); break;
                case 't':
                    {
                        var d = (DateTime)v;
                        U8(8);
                        long time = d.TimeOfDay.Ticks, days = d.Ticks / TimeSpan.TicksPerDay;
                        for (int k = 0; k < 5; k++) U8((int)(time >> (8 * k)));
                        for (int k = 0; k < 3; k++) U8((int)(days >> (8 * k)));
                        break;
                    }
                case 'x': Plp((byte[])v); break;
                default: Plp(Encoding.Unicode.GetBytes(v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture) ?? "")); break;
            }
        }
    }

    void Plp(byte[] b)
    {
        I64(b.Length);
        if (b.Length > 0) { I32(b.Length); Bytes(b); }
        I32(0);
    }

    void Decimal(decimal v, int scale)
    {
        v = Math.Round(v, Math.Min(scale, 28));
        int[] bits = decimal.GetBits(v);
        var m = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
        m *= BigInteger.Pow(10, scale - ((bits[3] >> 16) & 0xFF));
        var mag = new byte[16];
        m.TryWriteBytes(mag, out _, isUnsigned: true);
        U8(17); U8(v < 0 ? 0 : 1); Bytes(mag);
    }
}
