// Stand-in for SQL Server used by this project: a small TDS 7.4 server that the web app's
// System.Data.SqlClient (Mono, managed SNI, MARS) connects to; it runs the app's T-SQL on
// PostgreSQL through Npgsql. For development and tests only - not a general SQL Server.
//
// Config: TDS_PORT (default 1433, bound to 127.0.0.1), PG_CONNECTION (Npgsql connection string),
// TDS_LOG=1 prints every translated statement to stderr.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Channels;
using SqlServerStandIn;

static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;

var port = int.Parse(Env("TDS_PORT", "1433"));
var pg = Env("PG_CONNECTION", "Host=127.0.0.1;Port=5432;Username=postgres;Database=backend");
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("listening");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    client.NoDelay = true;
    _ = Task.Run(() => new TdsConnection(client, pg).RunAsync());
}

namespace SqlServerStandIn
{
    /// <summary>One client connection: PRELOGIN, LOGIN7, then requests - plain or multiplexed by SMP (MARS).</summary>
    sealed class TdsConnection(TcpClient client, string pgConnectionString)
    {
        readonly NetworkStream _net = client.GetStream();
        readonly SemaphoreSlim _writeLock = new(1, 1);
        readonly Dictionary<ushort, Session> _sessions = [];
        public readonly Backend Backend = new(pgConnectionString);
        public int PacketSize = 4096;

        public async Task RunAsync()
        {
            try
            {
                var plain = new Session(this, 0, smp: false);
                var pre = await ReadMessageAsync();
                if (pre is not { Type: 0x12 }) return;
                bool mars = PreloginMars(pre.Data);
                await plain.SendAsync(PreloginResponse(mars));
                var login = await ReadMessageAsync();
                if (login is not { Type: 0x10 } || !await LoginAsync(plain, login.Data)) return;
                if (mars) await SmpLoopAsync();
                else
                {
                    plain.Start();
                    while (await ReadMessageAsync() is { } m) plain.Enqueue(m);
                }
            }
            catch (Exception e) when (e is IOException or SocketException or EndOfStreamException or ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine($"tds connection: {e}"); }
            finally
            {
                lock (_sessions) foreach (var s in _sessions.Values) s.Close();
                Backend.Dispose();
                client.Dispose();
            }
        }

        async Task<bool> ReadExactAsync(byte[] buf)
        {
            try { await _net.ReadExactlyAsync(buf); return true; }
            catch (EndOfStreamException) { return false; }
        }

        // A message made of TDS packets read straight from the socket (before MARS starts, or without MARS).
        async Task<Message?> ReadMessageAsync()
        {
            var data = new MemoryStream();
            var h = new byte[8];
            byte type = 0, status = 0;
            for (bool first = true; ; first = false)
            {
                if (!await ReadExactAsync(h)) return null;
                var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2)) - 8];
                if (!await ReadExactAsync(body)) return null;
                if (first) (type, status) = (h[0], h[1]);
                data.Write(body);
                if ((h[1] & 1) != 0) return new Message(type, status, data.ToArray());
            }
        }

        static bool PreloginMars(byte[] p)
        {
            for (int i = 0; i < p.Length && p[i] != 0xFF; i += 5)
                if (p[i] == 4 && BinaryPrimitives.ReadUInt16BigEndian(p.AsSpan(i + 3)) > 0)
                    return p[BinaryPrimitives.ReadUInt16BigEndian(p.AsSpan(i + 1))] == 1;
            return false;
        }

        static byte[] PreloginResponse(bool mars)
        {
            // VERSION 13.0.4001 (SQL Server 2016), ENCRYPTION = NOT_SUP, INSTOPT = ok, MARS as requested
            (byte Token, byte[] Data)[] options = [(0, [13, 0, 0x0F, 0xA1, 0, 0]), (1, [2]), (2, [0]), (4, [(byte)(mars ? 1 : 0)])];
            // SQL Server can negotiate TLS after PRELOGIN. Here encryption is always answered as
            // not supported, so the whole connection runs unencrypted.
            var head = new List<byte>();
            var body = new List<byte>();
            int offset = options.Length * 5 + 1;
            foreach (var (token, data) in options)
            {
                head.AddRange([token, (byte)((offset + body.Count) >> 8), (byte)(offset + body.Count), 0, (byte)data.Length]);
                body.AddRange(data);
            }
            head.Add(0xFF);
            return [.. head, .. body];
        }

        async Task<bool> LoginAsync(Session s, byte[] d)
        {
            // Only the packet size and database name are read from LOGIN7. The user name and
            // password are never checked, so any login succeeds, unlike SQL Server, which
            // authenticates it.
            int requested = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(8));
            string database = Encoding.Unicode.GetString(d, BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(68)), BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(70)) * 2);
            Backend.Database = database.Length > 0 ? database : "master";
            var w = new TdsWriter();
            try { await Backend.OpenAsync(); }
            catch (Exception e)
            {
                Console.Error.WriteLine($"tds: cannot open PostgreSQL: {e.Message}");
                w.ErrorToken($"Cannot open database \"{Backend.Database}\" requested by the login: {e.Message}", 4060, 11);
                w.Done(0xFD, TdsWriter.Error);
                await s.SendAsync(w.ToArray());
                return false;
            }
            w.EnvChange(1, Backend.Database, "master");
            w.EnvChange(7, TdsWriter.Collation, []);
            w.Token(0xAD, t =>
            {   // LOGINACK: SQL interface, TDS 7.4, program name, version 13.0.4001
                t.U8(1); t.Bytes([0x74, 0x00, 0x00, 0x04]); t.BVar("Microsoft SQL Server"); t.Bytes([13, 0, 0x0F, 0xA1]);
            });
            int size = requested is >= 512 and <= 32767 ? requested : 4096;
            w.EnvChange(4, size.ToString(), "4096");
            w.Done(0xFD, 0);
            await s.SendAsync(w.ToArray());
            PacketSize = size;
            return true;
        }

        // MARS: every message travels in SMP frames (16-byte header: 0x53, flags, session id, length, seqnum, window).
        async Task SmpLoopAsync()
        {
            var h = new byte[16];
            while (await ReadExactAsync(h))
            {
                byte flags = h[1];
                ushort sid = BinaryPrimitives.ReadUInt16LittleEndian(h.AsSpan(2));
                var payload = new byte[BinaryPrimitives.ReadUInt32LittleEndian(h.AsSpan(4)) - 16];
                if (h[0] != 0x53 || !await ReadExactAsync(payload)) return;
                Session? s;
                lock (_sessions) _sessions.TryGetValue(sid, out s);
                switch (flags)
                {
                    case Session.Syn:
                        s = new Session(this, sid, smp: true);
                        lock (_sessions) _sessions[sid] = s;
                        s.Start();
                        break;
                    case Session.Data when s != null:
                        s.ReceivedSeq = BinaryPrimitives.ReadUInt32LittleEndian(h.AsSpan(8));
                        s.Feed(payload);
                        await s.SendSmpAsync(Session.Ack, []);   // opens the client's send window
                        break;
                    case Session.Fin when s != null:
                        lock (_sessions) _sessions.Remove(sid);
                        s.Close();
                        break;
                }
            }
        }

        public async Task WriteAsync(byte[] frame)
        {
            await _writeLock.WaitAsync();
            try { await _net.WriteAsync(frame); }
            finally { _writeLock.Release(); }
        }
    }

    sealed record Message(byte Type, byte Status, byte[] Data);

    /// <summary>One request stream (an SMP session, or the whole connection without MARS); requests run in order.</summary>
    sealed class Session(TdsConnection conn, ushort id, bool smp)
    {
        public const byte Syn = 1, Ack = 2, Fin = 4, Data = 8;
        readonly Channel<Message> _queue = Channel.CreateUnbounded<Message>();
        readonly MemoryStream _pending = new(), _message = new();
        byte _type, _status;
        bool _inMessage, _closed;
        uint _sentSeq;
        byte _packetId;
        public uint ReceivedSeq;

        public void Start() => _ = Task.Run(LoopAsync);
        public void Enqueue(Message m) => _queue.Writer.TryWrite(m);
        public void Close() { _closed = true; _queue.Writer.TryComplete(); }

        // Reassembles TDS packets (and messages) from SMP DATA payloads.
        public void Feed(byte[] bytes)
        {
            _pending.Write(bytes);
            var buf = _pending.GetBuffer();
            int pos = 0, len = (int)_pending.Length;
            while (len - pos >= 8 && len - pos >= BinaryPrimitives.ReadUInt16BigEndian(buf.AsSpan(pos + 2)))
            {
                int n = BinaryPrimitives.ReadUInt16BigEndian(buf.AsSpan(pos + 2));
                if (!_inMessage) (_type, _status, _inMessage) = (buf[pos], buf[pos + 1], true);
                _message.Write(buf, pos + 8, n - 8);
                if ((buf[pos + 1] & 1) != 0)
                {
                    Enqueue(new Message(_type, _status, _message.ToArray()));
                    _message.SetLength(0);
                    _inMessage = false;
                }
                pos += n;
            }
            var rest = buf[pos..len];
            _pending.SetLength(0);
            _pending.Write(rest);
        }

        async Task LoopAsync()
        {
            try
            {
                await foreach (var m in _queue.Reader.ReadAllAsync())
                    await SendAsync(await conn.Backend.HandleAsync(m.Type, m.Status, m.Data));
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException or SocketException) { }
            catch (Exception e) { Console.Error.WriteLine($"tds session: {e}"); }
        }

        /// <summary>Sends a server response (TDS type 4) split into packets of the negotiated size.</summary>
        public async Task SendAsync(byte[] data)
        {
            int max = conn.PacketSize - 8, off = 0;
            do
            {
                int n = Math.Min(max, data.Length - off);
                var p = new byte[n + 8];
                p[0] = 4;
                p[1] = (byte)(off + n == data.Length ? 1 : 0);
                BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(2), (ushort)(n + 8));
                // Every connection and packet reports SPID 51, whereas SQL Server gives each
                // session its own SPID.
                BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(4), 51);   // SPID
                p[6] = ++_packetId;
                data.AsSpan(off, n).CopyTo(p.AsSpan(8));
                if (smp) await SendSmpAsync(Data, p); else await conn.WriteAsync(p);
                off += n;
            } while (off < data.Length);
        }

        public Task SendSmpAsync(byte flags, byte[] payload)
        {
            if (_closed) return Task.CompletedTask;
            var f = new byte[16 + payload.Length];
            f[0] = 0x53; f[1] = flags;
            BinaryPrimitives.WriteUInt16LittleEndian(f.AsSpan(2), id);
            BinaryPrimitives.WriteUInt32LittleEndian(f.AsSpan(4), (uint)f.Length);
            BinaryPrimitives.WriteUInt32LittleEndian(f.AsSpan(8), flags == Data ? ++_sentSeq : _sentSeq);
            BinaryPrimitives.WriteUInt32LittleEndian(f.AsSpan(12), ReceivedSeq + 4);   // window: client may send 4 more packets
            payload.CopyTo(f.AsSpan(16));
            return conn.WriteAsync(f);
        }
    }
}
