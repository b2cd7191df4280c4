// SQL Server stand-in for AutoMeter: a TDS server that runs the program's T-SQL on PostgreSQL. Not SQL Server; see README.
// Usage: SqlServer --port N                                  serve TDS on 127.0.0.1:N
//        SqlServer --load FILE --user U --password P --database D   run a T-SQL script (GO batches) on PostgreSQL
// This file: command line and the TDS protocol (one thread and one PostgreSQL connection per client connection).
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

/// <summary>
/// Accepts TDS clients on the loopback address, with one background thread and one Session per
/// connection. Each request's text runs on a PostgreSQL connection opened with the login's
/// credentials, so errors, types and results come from PostgreSQL rather than SQL Server. Session
/// writes tokens to a buffer, and Send flushes them as reply packets after each request.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        var opt = new Dictionary<string, string>();
        for (int i = 0; i + 1 < args.Length; i += 2) opt[args[i].TrimStart('-')] = args[i + 1];
        if (opt.TryGetValue("load", out string file))
            return Sql.Load(file, opt.GetValueOrDefault("user"), opt.GetValueOrDefault("password"), opt.GetValueOrDefault("database"));
        if (!opt.TryGetValue("port", out string port))
        {
            Console.Error.WriteLine("usage: SqlServer --port N | --load FILE --user U --password P --database D");
            return 2;
        }
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
        for (int spid = 51; ; spid++)
        {
            var client = listener.AcceptTcpClient();
            var session = new Session(client, spid);
            new Thread(session.Run) { IsBackground = true }.Start();
        }
    }
}

class Session
{
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    enum Kind { Int4, Int8, Float, Bit, DateTime, Text }

    readonly TcpClient client;
    readonly Stream net;
    readonly int spid;
    readonly MemoryStream buffer = new MemoryStream();
    readonly BinaryWriter w;
    NpgsqlConnection pg;
    NpgsqlTransaction tx;
    long txDescriptor, transactions;
    byte packetId;

    public Session(TcpClient client, int spid)
    {
        this.client = client;
        this.spid = spid;
        net = client.GetStream();
        w = new BinaryWriter(buffer, Encoding.Unicode);
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, data) = Receive();
                if (data == null) break;
                // On a reset-connection request this stub only rolls back an open transaction,
                // whereas SQL Server also resets the rest of the session state.
                if ((status & 0x08) != 0 && tx != null) { tx.Rollback(); tx = null; }  // pooled connection reused
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(data)) { Send(); return; } break;
                    case 0x01: Batch(Encoding.Unicode.GetString(data, HeadersLength(data), data.Length - HeadersLength(data))); break;
                    case 0x0E: TransactionRequest(data); break;
                    case 0x06: Done(0x20, 0); break;
                    // Request types that SQL Server accepts, such as RPC, get error 50000 here.
                    default: Error(50000, 16, $"TDS request type 0x{type:X2} is not supported by the stand-in"); Done(0x02, 0); break;
                }
                Send();
            }
        }
        catch (Exception e) { Console.WriteLine($"spid {spid}: {e.GetType().Name}: {e.Message}"); }
        finally
        {
            try { pg?.Dispose(); } catch { }
            client.Close();
        }
    }

    // One client message: the type and status of its first packet, and the payload of all its packets.
    (byte type, byte status, byte[] data) Receive()
    {
        var payload = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            if (!ReadFully(header)) return (0, 0, null);
            if (first) { type = header[0]; status = header[1]; }
            var body = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadFully(body)) return (0, 0, null);
            payload.Write(body);
            if ((header[1] & 0x01) != 0) return (type, status, payload.ToArray());
        }
    }

    bool ReadFully(byte[] b)
    {
        try { net.ReadExactly(b); return true; }
        catch (EndOfStreamException) { return false; }
        catch (IOException) { return false; }
    }

    // Sends what was written to the buffer as reply packets (type 0x04) of at most PacketSize bytes.
    void Send()
    {
        byte[] all = buffer.ToArray();
        buffer.SetLength(0);
        int offset = 0;
        do
        {
            int n = Math.Min(PacketSize - 8, all.Length - offset);
            bool last = offset + n == all.Length;
            int length = n + 8;
            net.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, (byte)(spid >> 8), (byte)spid, ++packetId, 0 });
            net.Write(all, offset, n);
            offset += n;
        } while (offset < all.Length);
        net.Flush();
    }

    static int HeadersLength(byte[] data) => BitConverter.ToInt32(data, 0);

    void PreLogin()
    {
        // Options VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID, MARS, then the terminator.
        byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = values.Length * 5 + 1;
        for (int i = 0; i < values.Length; i++)
        {
            w.Write((byte)i);
            w.Write((byte)(offset >> 8)); w.Write((byte)offset);
            w.Write((byte)0); w.Write((byte)values[i].Length);
            offset += values[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var v in values) w.Write(v);
    }

    bool Login(byte[] d)
    {
        string Field(int at, bool password = false)
        {
            int offset = BitConverter.ToUInt16(d, at), chars = BitConverter.ToUInt16(d, at + 2);
            var bytes = new byte[chars * 2];
            Array.Copy(d, offset, bytes, 0, bytes.Length);
            if (password)
                for (int i = 0; i < bytes.Length; i++) { int b = bytes[i] ^ 0xA5; bytes[i] = (byte)((b >> 4) | (b << 4)); }
            return Encoding.Unicode.GetString(bytes);
        }
        string user = Field(40), password = Field(44, true), database = Field(68);
        try
        {
            pg = new NpgsqlConnection(new NpgsqlConnectionStringBuilder
            {
                Host = "127.0.0.1", Port = 5432, Username = user, Password = password,
                Database = database.Length > 0 ? database : user, Pooling = false,
            }.ConnectionString);
            pg.Open();
        }
        catch (Exception e)
        {
            Console.WriteLine($"spid {spid}: login of {user} to {database} failed: {e.Message}");
            Error(18456, 14, $"Login failed for user '{user}'. {Message(e)}");
            Done(0x02, 0);
            return false;
        }
        Console.WriteLine($"spid {spid}: {user} logged in to {database}");
        EnvChange(1, B(database), B("master"));
        EnvChange(7, Collation, Array.Empty<byte>());
        EnvChange(4, B(PacketSize.ToString()), B(PacketSize.ToString()));
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        ack.Write(B("Microsoft SQL Server"));
        ack.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        w.Write((byte)0xAD); w.Write((ushort)ack.Length); w.Write(ack.ToArray());
        Done(0, 0);
        return true;
    }

    void Batch(string text)
    {
        try
        {
            string sql = Sql.Prepare(pg, tx, text);
            int affected = -1;
            if (sql != null)
            {
                using var cmd = new NpgsqlCommand(sql, pg, tx);
                using var r = cmd.ExecuteReader();
                do
                {
                    if (r.FieldCount > 0) Done(0x11, SendRows(r), 0xC1);  // current command 0xC1 = SELECT
                } while (r.NextResult());
                affected = r.RecordsAffected;
            }
            Done((ushort)(affected >= 0 ? 0x10 : 0), Math.Max(affected, 0));
        }
        catch (Exception e)
        {
            Console.WriteLine($"spid {spid}: error {Message(e)} in: {text.Trim()}");
            Error(50000, 16, Message(e));
            Done(0x02, 0);
        }
    }

    // COLMETADATA and ROW tokens for the current result set; returns the row count.
    long SendRows(NpgsqlDataReader r)
    {
        var kinds = new Kind[r.FieldCount];
        w.Write((byte)0x81); w.Write((ushort)r.FieldCount);
        for (int i = 0; i < r.FieldCount; i++)
        {
            Type t = r.GetFieldType(i);
            // Decimal values are sent as 8-byte FLOAT and unrecognised types as NVARCHAR text,
            // where SQL Server would send DECIMAL or its own type.
            kinds[i] = t == typeof(int) || t == typeof(short) ? Kind.Int4 : t == typeof(long) ? Kind.Int8
                : t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? Kind.Float
                : t == typeof(bool) ? Kind.Bit : t == typeof(DateTime) ? Kind.DateTime : Kind.Text;
            w.Write(0); w.Write((ushort)0x0001);  // user type, flags: nullable
            switch (kinds[i])
            {
                case Kind.Int4: w.Write((byte)0x26); w.Write((byte)4); break;
                case Kind.Int8: w.Write((byte)0x26); w.Write((byte)8); break;
                case Kind.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                case Kind.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                case Kind.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                default: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
            }
            string name = r.GetName(i);
            w.Write(B(name.Length > 128 ? name.Substring(0, 128) : name));
        }
        long rows = 0;
        while (r.Read())
        {
            rows++;
            w.Write((byte)0xD1);
            for (int i = 0; i < kinds.Length; i++)
            {
                bool isNull = r.IsDBNull(i);
                object v = isNull ? null : r.GetValue(i);
                switch (kinds[i])
                {
                    case Kind.Int4: if (isNull) w.Write((byte)0); else { w.Write((byte)4); w.Write(Convert.ToInt32(v)); } break;
                    case Kind.Int8: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(v)); } break;
                    case Kind.Float: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(v)); } break;
                    case Kind.Bit: if (isNull) w.Write((byte)0); else { w.Write((byte)1); w.Write((byte)((bool)v ? 1 : 0)); } break;
                    case Kind.DateTime: if (isNull) w.Write((byte)0); else { w.Write((byte)8); WriteDateTime((DateTime)v); } break;
                    default:
                        if (isNull) { w.Write((ushort)0xFFFF); break; }
                        string s = Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                        // Strings longer than 4000 characters are cut off here, while SQL Server
                        // returns the whole value.
                        if (s.Length > 4000) s = s.Substring(0, 4000);
                        w.Write((ushort)(s.Length * 2)); w.Write(Encoding.Unicode.GetBytes(s));
                        break;
                }
            }
        }
        return rows;
    }

    // DATETIME: days since 1900-01-01, then 1/300 s ticks since midnight.
    void WriteDateTime(DateTime v)
    {
        int days = (int)(v.Date - new DateTime(1900, 1, 1)).TotalDays;
        long ticks = (long)Math.Round(v.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
        if (ticks >= 300L * 86400) { days++; ticks = 0; }
        w.Write(days); w.Write((uint)ticks);
    }

    void TransactionRequest(byte[] d)
    {
        int request = BitConverter.ToUInt16(d, HeadersLength(d));
        byte[] descriptor = BitConverter.GetBytes(txDescriptor);
        try
        {
            if (request == 5)
            {
                if (tx != null) throw new InvalidOperationException("A transaction is already open on this connection.");
                tx = pg.BeginTransaction();
                txDescriptor = ((long)spid << 32) | ++transactions;
                EnvChange(8, BitConverter.GetBytes(txDescriptor), Array.Empty<byte>());
            }
            else if (request == 7 || request == 8)
            {
                if (tx == null) throw new InvalidOperationException("There is no open transaction on this connection.");
                var t = tx;
                tx = null;
                if (request == 7) t.Commit(); else t.Rollback();
                EnvChange((byte)(request == 7 ? 9 : 10), Array.Empty<byte>(), descriptor);
            }
            else throw new NotSupportedException($"Transaction manager request {request} is not supported by the stand-in.");
            Done(0, 0);
        }
        catch (Exception e)
        {
            Error(50000, 16, Message(e));
            Done(0x02, 0);
        }
    }

    static string Message(Exception e) => e is PostgresException pe ? pe.MessageText : e.Message;

    // B_VARCHAR: character count, then UTF-16LE.
    static byte[] B(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();

    void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        // Types 1 and 4 carry B_VARCHARs made by B(); the others B_VARBYTEs made here.
        bool chars = type == 1 || type == 4;
        byte[] nv = chars ? newValue : new[] { (byte)newValue.Length }.Concat(newValue).ToArray();
        byte[] ov = chars ? oldValue : new[] { (byte)oldValue.Length }.Concat(oldValue).ToArray();
        w.Write((byte)0xE3); w.Write((ushort)(1 + nv.Length + ov.Length)); w.Write(type); w.Write(nv); w.Write(ov);
    }

    void Done(ushort status, long rows, ushort command = 0)
    {
        w.Write((byte)0xFD); w.Write(status); w.Write(command); w.Write(rows);
    }

    void Error(int number, byte severity, string message)
    {
        byte[] server = B("SqlServerStandIn");
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + server.Length + 1 + 4));
        w.Write(number); w.Write((byte)1); w.Write(severity);
        w.Write((ushort)message.Length); w.Write(Encoding.Unicode.GetBytes(message));
        w.Write(server); w.Write((byte)0); w.Write(0);
    }
}
