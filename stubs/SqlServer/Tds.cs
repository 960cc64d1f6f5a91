// Stand-in for SQL Server used for development/tests: the TDS 7.4 wire format
// (MS-TDS) that System.Data.SqlClient speaks; statements are handed to PostgreSQL.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;
using NpgsqlTypes;

namespace SqlServerStandIn;

/// <summary>Packets: 8-byte header (type, status, big-endian length, spid, packet id, window).</summary>
public sealed class TdsStream(NetworkStream net, ushort spid)
{
    public const byte Batch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
    public const byte StatusEom = 0x01, StatusResetConnection = 0x08, StatusResetSkipTran = 0x10;
    public int PacketSize = 4096;
    byte packetId = 1;

    /// <summary>Reads one message, joining its packets; null when the client has gone.</summary>
    public async Task<(byte Type, byte Status, byte[] Data)?> ReadAsync()
    {
        var data = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            try { await net.ReadExactlyAsync(header); }
            catch (EndOfStreamException) { return null; }
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            if (length < 8) throw new IOException("bad TDS packet length");
            var body = new byte[length - 8];
            await net.ReadExactlyAsync(body);
            if (first) { type = header[0]; status = header[1]; }
            data.Write(body);
            if ((header[1] & StatusEom) != 0) return (type, status, data.ToArray());
        }
    }

    /// <summary>Sends one message, split into packets of at most the negotiated packet size.</summary>
    public async Task WriteAsync(byte type, byte[] payload)
    {
        int max = PacketSize - 8, off = 0;
        var packet = new byte[PacketSize];
        do
        {
            int n = Math.Min(max, payload.Length - off);
            bool last = off + n == payload.Length;
            packet[0] = type;
            packet[1] = last ? StatusEom : (byte)0;
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(4), spid);
            packet[6] = packetId++;
            packet[7] = 0;
            Buffer.BlockCopy(payload, off, packet, 8, n);
            await net.WriteAsync(packet.AsMemory(0, n + 8));
            off += n;
        } while (off < payload.Length);
        await net.FlushAsync();
    }
}

/// <summary>Builds the tokens of a reply (little-endian, strings UTF-16).</summary>
public sealed class TokenWriter
{
    public const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
    public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;
    /// <summary>SQL_Latin1_General_CP1_CI_AS: LCID 0x0409 with case-insensitive flags, sort id 52.</summary>
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    static readonly DateTime Epoch = new(1900, 1, 1);

    readonly MemoryStream ms = new();
    public readonly BinaryWriter W;
    long lastDone = -1;
    public TokenWriter() => W = new BinaryWriter(ms, Encoding.Unicode);
    public byte[] ToArray() => ms.ToArray();

    public void BVarChar(string s) { W.Write((byte)s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { W.Write((ushort)s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }

    /// <summary>A token with a 2-byte length before its body.</summary>
    void Sized(byte token, Action body)
    {
        W.Write(token);
        long at = ms.Position;
        W.Write((ushort)0);
        body();
        long end = ms.Position;
        ms.Position = at;
        W.Write((ushort)(end - at - 2));
        ms.Position = end;
    }

    public void LoginAck() => Sized(0xAD, () =>
    {
        W.Write((byte)1);                          // SQL_TSQL
        W.Write(new byte[] { 0x74, 0, 0, 4 });     // TDS 7.4, big-endian
        BVarChar("Microsoft SQL Server");
        W.Write(new byte[] { 15, 0, 0x07, 0xD0 }); // 15.0.2000
    });

    public void EnvChange(byte type, string value, string old) => Sized(0xE3, () => { W.Write(type); BVarChar(value); BVarChar(old); });
    public void EnvChange(byte type, byte[] value) => Sized(0xE3, () => { W.Write(type); W.Write((byte)value.Length); W.Write(value); W.Write((byte)0); });

    public void Error(int number, byte severity, string message) => Sized(0xAA, () =>
    {
        W.Write(number); W.Write((byte)1); W.Write(severity);
        UsVarChar(message.Length > 4000 ? message[..4000] : message);
        // The server name is fixed, the procedure name is empty, and state and line number are
        // always 1. SQL Server reports its own name, the procedure, and the line of the batch
        // where the error arose.
        BVarChar("SqlServerStandIn"); BVarChar(""); W.Write(1);
    });

    public void DoneToken(byte token, ushort status, ushort curCmd, long rows)
    {
        W.Write(token);
        lastDone = ms.Position;
        W.Write(status); W.Write(curCmd); W.Write(rows);
    }

    /// <summary>Clears DONE_MORE on the DONE just written so it ends the batch; false if none is last.</summary>
    public bool EndWithLastDone()
    {
        if (lastDone < 0 || lastDone + 12 != ms.Length) return false;
        var buf = ms.GetBuffer();
        buf[lastDone] &= unchecked((byte)~DoneMore);
        return true;
    }

    public void ReturnStatus(int value) { W.Write((byte)0x79); W.Write(value); }

    public enum Col : byte { Int = 0x26, BigInt = 0x27, Float = 0x6D, Bit = 0x68, DateTime = 0x6F, NVarChar = 0xE7 }

    /// <summary>
    /// decimal values go out as 8-byte floats and DateOnly values as datetime, whereas SQL Server
    /// sends decimal and date columns with their own TDS types.
    /// </summary>
    public static Col ColFor(Type t) =>
        t == typeof(int) || t == typeof(short) || t == typeof(byte) ? Col.Int
        : t == typeof(long) ? Col.BigInt
        : t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? Col.Float
        : t == typeof(bool) ? Col.Bit
        : t == typeof(DateTime) || t == typeof(DateOnly) ? Col.DateTime
        : Col.NVarChar;

    /// <summary>
    /// Every column is marked nullable, and every string column is sent as nvarchar(max) with one
    /// fixed collation. SQL Server reports each column's real nullability, declared length and
    /// collation.
    /// </summary>
    public void ColMetadata(IReadOnlyList<(string Name, Col Type)> cols)
    {
        W.Write((byte)0x81);
        W.Write((ushort)cols.Count);
        foreach (var (name, type) in cols)
        {
            W.Write(0u);            // user type
            W.Write((ushort)0x0001); // nullable
            switch (type)
            {
                case Col.BigInt: W.Write((byte)0x26); W.Write((byte)8); break;
                case Col.Int: W.Write((byte)0x26); W.Write((byte)4); break;
                case Col.NVarChar: W.Write((byte)0xE7); W.Write((ushort)0xFFFF); W.Write(Collation); break;
                default: W.Write((byte)type); W.Write((byte)(type == Col.Bit ? 1 : 8)); break;
            }
            BVarChar(name);
        }
    }

    public void Row(IReadOnlyList<Col> cols, object[] values)
    {
        W.Write((byte)0xD1);
        for (int i = 0; i < cols.Count; i++)
        {
            object v = values[i];
            bool isNull = v is null or DBNull;
            switch (cols[i])
            {
                case Col.NVarChar:
                    if (isNull) { W.Write(ulong.MaxValue); break; }
                    var bytes = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    W.Write((ulong)bytes.Length);
                    if (bytes.Length > 0) { W.Write((uint)bytes.Length); W.Write(bytes); }
                    W.Write(0u);
                    break;
                case var _ when isNull: W.Write((byte)0); break;
                case Col.Int: W.Write((byte)4); W.Write(Convert.ToInt32(v)); break;
                case Col.BigInt: W.Write((byte)8); W.Write(Convert.ToInt64(v)); break;
                case Col.Float: W.Write((byte)8); W.Write(Convert.ToDouble(v)); break;
                case Col.Bit: W.Write((byte)1); W.Write((bool)v ? (byte)1 : (byte)0); break;
                case Col.DateTime:
                    var d = v is DateOnly dateOnly ? dateOnly.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                    long ticks300 = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    int days = (d.Date - Epoch).Days;
                    if (ticks300 >= 300L * 86400) { days++; ticks300 -= 300L * 86400; }
                    W.Write((byte)8); W.Write(days); W.Write((uint)ticks300);
                    break;
            }
        }
    }

    public static DateTime ReadDateTime(ReadOnlySpan<byte> b) => b.Length == 4
        ? Epoch.AddDays(BinaryPrimitives.ReadUInt16LittleEndian(b)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(b[2..]))
        : Epoch.AddDays(BinaryPrimitives.ReadInt32LittleEndian(b))
            .AddTicks((long)Math.Round(BinaryPrimitives.ReadUInt32LittleEndian(b[4..]) * (double)TimeSpan.TicksPerSecond / 300));
}

/// <summary>A parameter or declared variable: its value and the PostgreSQL type it is bound with.
/// Strings go as Unknown, so PostgreSQL converts them to the column's type as SQL Server would
/// (e.g. '20180526 18:00' into a datetime column).</summary>
public sealed class Var(object value, NpgsqlDbType type)
{
    public object Value = value;
    public NpgsqlDbType Type = type;

    public static Var Declared(string sqlType) => new(null, sqlType.ToLowerInvariant() switch
    {
        "int" or "smallint" or "tinyint" => NpgsqlDbType.Integer,
        "bigint" => NpgsqlDbType.Bigint,
        "bit" => NpgsqlDbType.Boolean,
        "float" or "real" => NpgsqlDbType.Double,
        "datetime" or "datetime2" or "date" => NpgsqlDbType.Timestamp,
        _ => NpgsqlDbType.Unknown,
    });

    public void Assign(object v)
    {
        Value = v is DBNull ? null : Type switch
        {
            NpgsqlDbType.Integer => Convert.ToInt32(v),
            NpgsqlDbType.Bigint => Convert.ToInt64(v),
            NpgsqlDbType.Double => Convert.ToDouble(v),
            NpgsqlDbType.Boolean => Convert.ToBoolean(v),
            NpgsqlDbType.Unknown => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture),
            _ => v,
        };
    }
}

/// <summary>Reads the request payloads: LOGIN7, SQL batch and RPC.</summary>
public static class Requests
{
    public sealed record Login(string User, string Password, string Database, int PacketSize);

    public static Login ReadLogin(byte[] d)
    {
        string Field(int at, bool scrambled = false)
        {
            int off = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at));
            int len = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at + 2)) * 2;
            var b = d.AsSpan(off, len).ToArray();
            if (scrambled) // each byte: nibbles swapped, then XOR 0xA5
                for (int i = 0; i < b.Length; i++) { int x = b[i] ^ 0xA5; b[i] = (byte)(((x << 4) | (x >> 4)) & 0xFF); }
            return Encoding.Unicode.GetString(b);
        }
        return new Login(Field(40), Field(44, true), Field(68), BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(8)));
    }

    /// <summary>SQL batch and RPC requests start with ALL_HEADERS (total length first).</summary>
    static int SkipHeaders(byte[] d) => d.Length >= 4 ? (int)BinaryPrimitives.ReadUInt32LittleEndian(d) : 0;

    public static string ReadBatch(byte[] d)
    {
        int at = SkipHeaders(d);
        return Encoding.Unicode.GetString(d, at, d.Length - at);
    }

    /// <summary>Reads an RPC call: procedure name (or id: 10 is sp_executesql) and its parameters.</summary>
    public static (string Proc, List<(string Name, Var Value)> Params) ReadRpc(byte[] d)
    {
        int p = SkipHeaders(d);
        ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(p)); p += 2; return v; }
        string Chars(int n) { var s = Encoding.Unicode.GetString(d, p, n * 2); p += n * 2; return s; }
        byte[] Bytes(int n) { var b = d.AsSpan(p, n).ToArray(); p += n; return b; }
        int nameLen = U16();
        // Of the procedures sent by id, only id 10 is known, as sp_executesql; any other id gets
        // the name proc id. SQL Server also resolves its other well-known ids, such as sp_prepare
        // and sp_execute.
        string proc = nameLen == 0xFFFF ? (U16() == 10 ? "sp_executesql" : "proc id") : Chars(nameLen);
        U16(); // option flags
        var ps = new List<(string, Var)>();
        while (p < d.Length && d[p] != 0x80 && d[p] != 0xFF)
        {
            string name = Chars(d[p++]).TrimStart('@').ToLowerInvariant();
            p++; // status flags
            byte type = d[p++];
            Var v;
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
                {
                    p++; // max length
                    int len = d[p++];
                    var b = Bytes(len);
                    v = type switch
                    {
                        0x26 => new Var(len == 0 ? null : len == 8 ? BitConverter.ToInt64(b) : len == 4 ? BitConverter.ToInt32(b)
                                     : len == 2 ? BitConverter.ToInt16(b) : b[0], len == 8 ? NpgsqlDbType.Bigint : NpgsqlDbType.Integer),
                        0x68 => new Var(len == 0 ? null : b[0] != 0, NpgsqlDbType.Boolean),
                        0x6D => new Var(len == 0 ? null : len == 8 ? BitConverter.ToDouble(b) : (double)BitConverter.ToSingle(b), NpgsqlDbType.Double),
                        _ => new Var(len == 0 ? null : TokenWriter.ReadDateTime(b), NpgsqlDbType.Timestamp),
                    };
                    if (v.Value is short or byte) v.Value = Convert.ToInt32(v.Value);
                    break;
                }
                case 0xE7: // NVARCHAR, (MAX) as PLP chunks
                {
                    int max = U16();
                    p += 5; // collation
                    string s = null;
                    if (max != 0xFFFF)
                    {
                        int len = U16();
                        if (len != 0xFFFF) s = Chars(len / 2);
                    }
                    else if (Bytes(8) is var total && BitConverter.ToUInt64(total) != ulong.MaxValue) // PLP: total length, chunks, 0
                    {
                        var bytes = new MemoryStream();
                        while (true)
                        {
                            int chunk = (int)BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(p));
                            p += 4;
                            if (chunk == 0) break;
                            bytes.Write(Bytes(chunk));
                        }
                        s = Encoding.Unicode.GetString(bytes.ToArray());
                    }
                    v = new Var(s, NpgsqlDbType.Unknown);
                    break;
                }
                // Only int, bit, float, datetime and nvarchar parameters are read. SQL Server also
                // accepts types such as decimal, varchar, varbinary and datetime2, which throw
                // here.
                default: throw new SqlError($"The stand-in does not support RPC parameter type 0x{type:X2} (@{name}).");
            }
            ps.Add((name, v));
        }
        return (proc, ps);
    }
}
