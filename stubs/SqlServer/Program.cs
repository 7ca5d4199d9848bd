// Stand-in for the SQL Server database of the ERP: a small server speaking TDS 7.4 (as much as
// System.Data.SqlClient uses) over one in-memory SQLite database loaded from db/*.sql.
// For development and tests only: no security, no hardening. Engine.cs runs the SQL side.
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServer;

public static class Program
{
    // args: [port (default 14333)] [data dir (default db/ beside the program)]; runs until killed.
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 14333;
        using var server = SqlServerStandIn.Start(port, args.Length > 1 ? args[1] : null);
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port}");
        Thread.Sleep(Timeout.Infinite);
    }
}

public sealed partial class SqlServerStandIn : IDisposable
{
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpListener listener;
    readonly List<TcpClient> clients = new();
    long txSeq;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    // Listens on 127.0.0.1:port (0 = any free port) with a fresh database loaded from dataDir.
    public static SqlServerStandIn Start(int port, string dataDir = null) =>
        new(port, dataDir ?? Path.Combine(AppContext.BaseDirectory, "db"));

    SqlServerStandIn(int port, string dataDir)
    {
        Load(dataDir);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true); // restart on the same port
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Stop();
        lock (clients) foreach (var c in clients.ToArray()) c.Close();
        lock (gate) Db.Dispose();
    }

    public void Dispose() => Stop();

    void Accept()
    {
        try
        {
            while (true)
            {
                var c = listener.AcceptTcpClient();
                c.NoDelay = true;
                lock (clients) clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }
        catch (Exception) { } // listener stopped
    }

    void Serve(TcpClient c)
    {
        long tx = 0; // this connection's open transaction (0 = none)
        try
        {
            var s = c.GetStream();
            while (Receive(s) is var (type, status, d))
            {
                var o = new BinaryWriter(new MemoryStream());
                try
                {
                    if ((status & 0x08) != 0 && tx != 0) { EndTx(tx, false); tx = 0; } // reset connection
                    switch (type)
                    {
                        case 0x12: PreLogin(o); break;
                        case 0x10: Login(o, d); break;
                        case 0x06: Done(o, 0xFD, 0x20, 0); break;
                        case 0x0E: tx = Transaction(o, d, tx); break;
                        case 0x01: Run(o, Split(Encoding.Unicode.GetString(d, Headers(d), d.Length - Headers(d))), null, false); break;
                        case 0x03: Rpc(o, d); break;
                        default: throw new NotSupportedException($"TDS message type 0x{type:X2}");
                    }
                }
                catch (Exception e) when (e is not IOException)
                {
                    o = new BinaryWriter(new MemoryStream());
                    Error(o, e.Message);
                    Done(o, 0xFD, 2, 0);
                }
                Send(s, ((MemoryStream)o.BaseStream).ToArray());
            }
        }
        catch (Exception) { } // connection dropped or server stopped
        finally
        {
            if (tx != 0) EndTx(tx, false);
            c.Close();
            lock (clients) clients.Remove(c);
        }
    }

    // ---- packets ----

    static (int, int, byte[])? Receive(Stream s)
    {
        var ms = new MemoryStream();
        var h = new byte[8];
        int type, status = 0;
        do
        {
            try { s.ReadExactly(h); } catch (EndOfStreamException) { return null; }
            type = h[0];
            status |= h[1];
            var p = new byte[(h[2] << 8 | h[3]) - 8];
            s.ReadExactly(p);
            ms.Write(p);
        } while ((h[1] & 1) == 0);
        return (type, status, ms.ToArray());
    }

    static void Send(Stream s, byte[] p)
    {
        var ms = new MemoryStream();
        int off = 0, id = 1;
        do
        {
            int n = Math.Min(PacketSize - 8, p.Length - off);
            ms.Write(new byte[] { 4, (byte)(off + n == p.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, (byte)id++, 0 });
            ms.Write(p, off, n);
            off += n;
        } while (off < p.Length);
        s.Write(ms.ToArray());
    }

    static int Headers(byte[] d) => BitConverter.ToInt32(d, 0); // ALL_HEADERS total length

    // ---- requests ----

    static void PreLogin(BinaryWriter o)
    {
        byte[] tokens = { 0, 1, 2, 4 }; // VERSION, ENCRYPTION (2 = not supported), INSTOPT, MARS
        byte[][] data = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        int off = tokens.Length * 5 + 1;
        for (int i = 0; i < tokens.Length; i++)
        {
            o.Write(new byte[] { tokens[i], (byte)(off >> 8), (byte)off, 0, (byte)data[i].Length });
            off += data[i].Length;
        }
        o.Write((byte)0xFF);
        foreach (var x in data) o.Write(x);
    }

    // The connection's Application Name from LOGIN7, read by the procedures as app_name(); each
    // connection is served on its own thread.
    [ThreadStatic] internal static string App;

    /// <summary>
    /// Neither the user name nor the password in LOGIN7 is checked, so any login succeeds, and the
    /// requested database is echoed back without checking that it exists. SQL Server refuses a
    /// login it cannot authenticate or whose database it cannot open.
    /// </summary>
    static void Login(BinaryWriter o, byte[] d)
    {
        App = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 48), BitConverter.ToUInt16(d, 50) * 2);
        int ib = BitConverter.ToUInt16(d, 68), cch = BitConverter.ToUInt16(d, 70);
        EnvString(o, 1, cch > 0 ? Encoding.Unicode.GetString(d, ib, cch * 2) : "master");
        Env(o, 7, Collation, Array.Empty<byte>());
        EnvString(o, 4, PacketSize.ToString());
        Token(o, 0xAD, b =>
        {
            b.Write((byte)1);
            b.Write(new byte[] { 0x74, 0, 0, 4 });
            BVar(b, "SQL Server stand-in");
            b.Write(new byte[] { 16, 0, 0, 0 });
        });
        Done(o, 0xFD, 0, 0);
    }

    long Transaction(BinaryWriter o, byte[] d, long tx)
    {
        int req = BitConverter.ToUInt16(d, Headers(d));
        if (req == 5) // begin
        {
            tx = Interlocked.Increment(ref txSeq);
            // A transaction here is a SQLite savepoint on the one database all connections share,
            // so its uncommitted changes are visible to every other connection at once. SQL
            // Server's default READ COMMITTED isolation hides them.
            lock (gate) Exec($"SAVEPOINT tx{tx}");
            Env(o, 8, BitConverter.GetBytes(tx), Array.Empty<byte>());
        }
        else if (req is 7 or 8) // commit, rollback
        {
            if (tx != 0) EndTx(tx, req == 7);
            Env(o, (byte)(req == 7 ? 9 : 10), Array.Empty<byte>(), BitConverter.GetBytes(tx));
            tx = 0;
        }
        Done(o, 0xFD, 0, 0);
        return tx;
    }

    void EndTx(long tx, bool commit)
    {
        lock (gate)
            try
            {
                if (!commit) Exec($"ROLLBACK TO tx{tx}");
                Exec($"RELEASE tx{tx}");
            }
            catch (Exception) { } // already released by another connection's commit, or server stopped
    }

    void Rpc(BinaryWriter o, byte[] d)
    {
        var r = new BinaryReader(new MemoryStream(d));
        r.BaseStream.Position = Headers(d);
        int n = r.ReadUInt16();
        // Any numeric procedure id other than 10 is answered as an unknown procedure, while SQL
        // Server runs its numbered system procedures. Id 10 runs as a batch whose first parameter
        // holds the SQL text and whose first two parameters are left out of the arguments.
        string name = n == 0xFFFF ? (r.ReadUInt16() is var id && id == 10 ? null : $"proc id {id}") : Encoding.Unicode.GetString(r.ReadBytes(2 * n));
        r.ReadUInt16(); // option flags
        var ps = new List<(string Name, object Value)>();
        while (r.BaseStream.Position < d.Length)
        {
            var pn = BVar(r);
            r.ReadByte(); // status (output parameters are not answered)
            var v = Value(r);
            if (v is double x && !double.IsFinite(x)) // SQL Server refuses a NaN or infinite float
                throw new InvalidDataException("The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. " +
                    $"Parameter {ps.Count + 1} (\"{pn}\"): The supplied value is not a valid instance of data type float.");
            ps.Add((pn, v));
        }
        var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (var (pn, v) in ps.Skip(name == null ? 2 : 0))
            args[pn.Trim().StartsWith('@') ? pn.Trim() : "@" + pn.Trim()] = v;
        if (name == null) Run(o, Split((string)ps[0].Value), args, true);
        else if (procs.TryGetValue(ProcName(name), out var p)) Run(o, p.Statements, args, true, p.Return);
        else
        {
            Error(o, $"Could not find stored procedure '{name}'.", 2812);
            Done(o, 0xFE, 2, 0);
        }
    }

    // One parameter value: TYPE_INFO then data, as SQLite values (long, double, string, byte[] or null).
    static object Value(BinaryReader r)
    {
        byte t = r.ReadByte();
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: case 0x28:
            {
                if (t != 0x28) r.ReadByte();
                var b = r.ReadBytes(r.ReadByte());
                if (b.Length == 0) return null;
                return t switch
                {
                    0x26 => b.Length switch { 1 => (long)b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
                    0x68 => b[0] != 0 ? 1L : 0L,
                    0x6D => b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                    0x6E => (b.Length == 4 ? BitConverter.ToInt32(b) : (long)BitConverter.ToInt32(b) << 32 | BitConverter.ToUInt32(b, 4)) / 10000.0,
                    0x6F => DateText(b.Length == 4
                        ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * 1e7 / 300))),
                    0x28 => DateText(new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16)),
                    _ => new Guid(b).ToString().ToUpperInvariant(),
                };
            }
            case 0x2A: // DATETIME2N
            {
                int scale = r.ReadByte();
                var b = r.ReadBytes(r.ReadByte());
                if (b.Length == 0) return null;
                long time = 0;
                for (int i = b.Length - 4; i >= 0; i--) time = time << 8 | b[i];
                int days = b[^3] | b[^2] << 8 | b[^1] << 16;
                return DateText(new DateTime(1, 1, 1).AddDays(days).AddTicks(time * (long)Math.Pow(10, 7 - scale)));
            }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
            {
                r.ReadBytes(2);
                int scale = r.ReadByte();
                var b = r.ReadBytes(r.ReadByte());
                if (b.Length == 0) return null;
                return (b[0] == 1 ? 1 : -1) * (double)new BigInteger(b.AsSpan(1), isUnsigned: true) / Math.Pow(10, scale);
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
            {
                int max = r.ReadUInt16();
                bool text = t is not (0xA5 or 0xAD);
                if (text) r.ReadBytes(5);
                byte[] b;
                if (max == 0xFFFF) // PLP
                {
                    if (r.ReadUInt64() == ulong.MaxValue) return null;
                    var ms = new MemoryStream();
                    for (int n; (n = r.ReadInt32()) != 0;) ms.Write(r.ReadBytes(n));
                    b = ms.ToArray();
                }
                else
                {
                    int n = r.ReadUInt16();
                    if (n == 0xFFFF) return null;
                    b = r.ReadBytes(n);
                }
                return !text ? b : t is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            case 0x63: case 0x23: case 0x22: // NTEXT, TEXT, IMAGE
            {
                r.ReadInt32();
                if (t != 0x22) r.ReadBytes(5);
                int n = r.ReadInt32();
                if (n == -1) return null;
                var b = r.ReadBytes(n);
                return t == 0x22 ? b : t == 0x63 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            default: throw new NotSupportedException($"parameter type 0x{t:X2} is not supported by the stand-in");
        }
    }

    // ---- tokens ----

    static string BVar(BinaryReader r) => Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte()));

    static void BVar(BinaryWriter o, string s)
    {
        s ??= "";
        if (s.Length > 128) s = s[..128];
        o.Write((byte)s.Length);
        o.Write(Encoding.Unicode.GetBytes(s));
    }

    static void Token(BinaryWriter o, byte t, Action<BinaryWriter> body)
    {
        var b = new BinaryWriter(new MemoryStream());
        body(b);
        var a = ((MemoryStream)b.BaseStream).ToArray();
        o.Write(t);
        o.Write((ushort)a.Length);
        o.Write(a);
    }

    static void Env(BinaryWriter o, byte type, byte[] value, byte[] old) => Token(o, 0xE3, b =>
    {
        b.Write(type);
        b.Write((byte)value.Length); b.Write(value);
        b.Write((byte)old.Length); b.Write(old);
    });

    static void EnvString(BinaryWriter o, byte type, string value) => Token(o, 0xE3, b =>
    {
        b.Write(type);
        BVar(b, value);
        BVar(b, "");
    });

    // tok: 0xFD DONE, 0xFE DONEPROC, 0xFF DONEINPROC; status: 0x01 more, 0x02 error, 0x10 count, 0x20 attention
    static void Done(BinaryWriter o, byte tok, int status, long count)
    {
        o.Write(tok);
        o.Write((ushort)status);
        o.Write((ushort)0);
        o.Write(count);
    }

    /// <summary>
    /// Every error goes out with state 1, class 16 and number 50000 unless another number is
    /// passed, whatever failed. SQL Server gives each error its own number and severity.
    /// </summary>
    static void Error(BinaryWriter o, string msg, int number = 50000) => Token(o, 0xAA, b =>
    {
        b.Write(number);
        b.Write((byte)1);  // state
        b.Write((byte)16); // class
        b.Write((ushort)msg.Length);
        b.Write(Encoding.Unicode.GetBytes(msg));
        BVar(b, "SQLSTANDIN");
        BVar(b, "");
        b.Write(0); // line
    });
}
