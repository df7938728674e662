// Stand-in for the SQL Server that ZChatServer uses: it listens on 127.0.0.1:1433 and speaks
// enough TDS for Mono's System.Data.SqlClient (PRELOGIN without encryption, LOGIN7 accepting any
// login, SQL batches and RPC sp_executesql), running each statement for real on an in-memory
// SQLite database. At start it runs each .sql file named on its command line, in order.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
var server = new TdsServer(new SqliteConnection("Data Source=:memory:"));
foreach (var file in args)
{
    server.RunScript(File.ReadAllText(file));
}
var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => server.Serve(client)) { IsBackground = true }.Start();
}

class TdsServer
{
    // Chinese_PRC_CI_AS: varchar values travel in code page 936.
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    static readonly Encoding Ansi = Encoding.GetEncoding(936);
    readonly SqliteConnection db;

    public TdsServer(SqliteConnection db)
    {
        this.db = db;
        db.Open();
    }

    public void RunScript(string sql)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    public void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            try
            {
                while (true)
                {
                    var payload = ReadMessage(stream, out var type);
                    var reply = type switch
                    {
                        0x12 => PreLogin(),
                        0x10 => Login(),
                        0x01 => Batch(payload),
                        0x03 => Rpc(payload),
                        _ => Failure($"TDS message type 0x{type:X2} is not supported"),
                    };
                    WriteMessage(stream, reply);
                }
            }
            catch (IOException)
            {
            }
        }
    }

    // A client that hangs up ends the read with EndOfStreamException, an IOException.
    static byte[] ReadMessage(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            type = header[0];
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        } while ((header[1] & 0x01) == 0);
        return message.ToArray();
    }

    static void WriteMessage(Stream stream, byte[] payload)
    {
        // Replies go out in 4096-byte packets whatever packet size the client asked for, whereas
        // SQL Server uses the size agreed at login.
        const int chunk = 4096 - 8;
        byte packetId = 1;
        for (int offset = 0; offset == 0 || offset < payload.Length; offset += chunk)
        {
            int size = Math.Min(chunk, payload.Length - offset);
            bool last = offset + size >= payload.Length;
            var packet = new byte[size + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((size + 8) >> 8);
            packet[3] = (byte)(size + 8);
            packet[6] = packetId++;
            Array.Copy(payload, offset, packet, 8, size);
            stream.Write(packet);
        }
    }

    static byte[] PreLogin()
    {
        // VERSION (6 bytes at offset 11), ENCRYPTION (1 byte at offset 17: not supported), end.
        return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 0x02 };
    }

    /// <summary>
    /// The LOGIN7 payload is never read, so the database, language and packet size the client asks
    /// for take no effect; SQL Server applies them and reports each one with its own ENVCHANGE
    /// token.
    /// </summary>
    static byte[] Login()
    {
        var tokens = new MemoryStream();
        var w = new BinaryWriter(tokens);
        var ack = new MemoryStream();
        var a = new BinaryWriter(ack);
        a.Write((byte)1);
        a.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        WriteBVarChar(a, "SQLite TDS stand-in");
        a.Write(new byte[] { 15, 0, 0, 0 });
        w.Write((byte)0xAD);
        w.Write((ushort)ack.Length);
        w.Write(ack.ToArray());
        // ENVCHANGE: the default collation.
        w.Write((byte)0xE3);
        w.Write((ushort)(3 + Collation.Length));
        w.Write((byte)7);
        w.Write((byte)Collation.Length);
        w.Write(Collation);
        w.Write((byte)0);
        WriteDone(w, 0, -1);
        return tokens.ToArray();
    }

    byte[] Batch(byte[] payload)
    {
        int start = BitConverter.ToInt32(payload, 0);
        return Execute(Encoding.Unicode.GetString(payload, start, payload.Length - start), new List<SqliteParameter>());
    }

    byte[] Rpc(byte[] payload)
    {
        var r = new BinaryReader(new MemoryStream(payload));
        r.ReadBytes(r.ReadInt32() - 4);
        int nameLength = r.ReadUInt16();
        string procedure = nameLength == 0xFFFF
            ? (r.ReadUInt16() == 10 ? "sp_executesql" : "")
            : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
        if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            return Failure("only sp_executesql is supported");
        }
        r.ReadUInt16();
        var values = new List<SqliteParameter>();
        try
        {
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadByte();
                values.Add(new SqliteParameter(name, ReadValue(r)));
            }
        }
        catch (NotSupportedException e)
        {
            return Failure(e.Message);
        }
        // The statement, then the declaration of the parameters, then their values.
        return Execute((string)values[0].Value, values.Skip(2).ToList());
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: // INTN
            case 0x68: // BITN
            case 0x6D: // FLTN
                r.ReadByte();
                var bytes = r.ReadBytes(r.ReadByte());
                return bytes.Length switch
                {
                    0 => DBNull.Value,
                    1 => bytes[0],
                    2 => BitConverter.ToInt16(bytes),
                    4 when type == 0x6D => BitConverter.ToSingle(bytes),
                    4 => BitConverter.ToInt32(bytes),
                    _ when type == 0x6D => BitConverter.ToDouble(bytes),
                    _ => BitConverter.ToInt64(bytes),
                };
            case 0xA5: // BIGVARBINARY
            case 0xAD: // BIGBINARY
            case 0xA7: // BIGVARCHAR
            case 0xAF: // BIGCHAR
            case 0xE7: // NVARCHAR
            case 0xEF: // NCHAR
                int maxLength = r.ReadUInt16();
                bool binary = type == 0xA5 || type == 0xAD;
                if (!binary)
                {
                    r.ReadBytes(Collation.Length);
                }
                var data = maxLength == 0xFFFF ? ReadPlp(r) : ReadShortData(r);
                if (data == null)
                {
                    return DBNull.Value;
                }
                if (binary)
                {
                    return data;
                }
                return (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Ansi).GetString(data);
            default:
                throw new NotSupportedException($"parameter type 0x{type:X2} is not supported");
        }
    }

    static byte[] ReadShortData(BinaryReader r)
    {
        int length = r.ReadUInt16();
        return length == 0xFFFF ? null : r.ReadBytes(length);
    }

    static byte[] ReadPlp(BinaryReader r)
    {
        if (r.ReadUInt64() == ulong.MaxValue)
        {
            return null;
        }
        var data = new MemoryStream();
        for (int chunk = r.ReadInt32(); chunk > 0; chunk = r.ReadInt32())
        {
            data.Write(r.ReadBytes(chunk));
        }
        return data.ToArray();
    }

    byte[] Execute(string sql, List<SqliteParameter> parameters)
    {
        var tokens = new MemoryStream();
        var w = new BinaryWriter(tokens);
        try
        {
            // All clients share this one SQLite connection and their statements run one at a time
            // under this lock, whereas SQL Server gives each login its own session and runs
            // sessions side by side.
            lock (db)
            {
                using var cmd = db.CreateCommand();
                cmd.CommandText = sql;
                cmd.Parameters.AddRange(parameters);
                using var reader = cmd.ExecuteReader();
                do
                {
                    if (reader.FieldCount > 0)
                    {
                        WriteResult(w, reader);
                    }
                } while (reader.NextResult());
                WriteDone(w, 0, reader.RecordsAffected);
            }
        }
        catch (SqliteException e)
        {
            return Failure(e.Message);
        }
        return tokens.ToArray();
    }

    static void WriteResult(BinaryWriter w, SqliteDataReader reader)
    {
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        // A column is int or float when every value in it is one, else text.
        var types = new Type[reader.FieldCount];
        // Column types come only from the values in this result, not from the declared column
        // types as in SQL Server. A column with no rows, only nulls or mixed kinds goes out as
        // nvarchar(max).
        for (int i = 0; i < types.Length; i++)
        {
            var kinds = rows.Select(row => row[i].GetType()).Where(t => t != typeof(DBNull)).Distinct().ToList();
            types[i] = kinds.Count == 1 && (kinds[0] == typeof(long) || kinds[0] == typeof(double)) ? kinds[0] : typeof(string);
        }
        w.Write((byte)0x81);
        w.Write((ushort)types.Length);
        for (int i = 0; i < types.Length; i++)
        {
            w.Write(0u);
            w.Write((ushort)0x0001);
            if (types[i] == typeof(string))
            {
                w.Write((byte)0xE7);
                w.Write((ushort)0xFFFF);
                w.Write(Collation);
            }
            else
            {
                w.Write(types[i] == typeof(long) ? (byte)0x26 : (byte)0x6D);
                w.Write(types[i] == typeof(long) ? (byte)4 : (byte)8);
            }
            WriteBVarChar(w, reader.GetName(i));
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < types.Length; i++)
            {
                WriteValue(w, types[i], row[i]);
            }
        }
        WriteDone(w, 0x01, rows.Count);
    }

    static void WriteValue(BinaryWriter w, Type type, object value)
    {
        if (type == typeof(string))
        {
            if (value is DBNull)
            {
                w.Write(ulong.MaxValue);
                return;
            }
            var text = Encoding.Unicode.GetBytes(Convert.ToString(value));
            w.Write((ulong)text.Length);
            if (text.Length > 0)
            {
                w.Write(text.Length);
                w.Write(text);
            }
            w.Write(0);
        }
        else if (value is DBNull)
        {
            w.Write((byte)0);
        }
        else if (type == typeof(long))
        {
            w.Write((byte)4);
            w.Write((int)(long)value);
        }
        else
        {
            w.Write((byte)8);
            w.Write((double)value);
        }
    }

    static byte[] Failure(string message)
    {
        var error = new MemoryStream();
        var e = new BinaryWriter(error);
        // Every error carries number 50000, state 1 and severity 16 with the stub's or SQLite's
        // message, where SQL Server reports the number and severity of the actual error.
        e.Write(50000);
        e.Write((byte)1);
        e.Write((byte)16);
        e.Write((ushort)message.Length);
        e.Write(Encoding.Unicode.GetBytes(message));
        WriteBVarChar(e, "127.0.0.1");
        WriteBVarChar(e, "");
        e.Write(1);
        var tokens = new MemoryStream();
        var w = new BinaryWriter(tokens);
        w.Write((byte)0xAA);
        w.Write((ushort)error.Length);
        w.Write(error.ToArray());
        WriteDone(w, 0x02, -1);
        return tokens.ToArray();
    }

    static void WriteDone(BinaryWriter w, int status, long count)
    {
        w.Write((byte)0xFD);
        w.Write((ushort)(count >= 0 ? status | 0x10 : status));
        w.Write((ushort)0);
        w.Write(Math.Max(count, 0));
    }

    static void WriteBVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }
}
