// Stand-in for a SQL Server instance, so that JxB.getConntoMaster and doSqlCmd run here, where no
// SQL Server can be had. It listens on loopback only: the SQL Server Browser's UDP port 1434 answers
// any instance name with the TCP port given on the command line, and that port speaks just enough
// TDS for a login in the clear and SQL batches. Each batch is run by SQLite (Microsoft.Data.Sqlite)
// on an in-memory database that lives as long as the connection.
// Start: dotnet run --project stubs/SqlServer -- PORT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

static class SqlServerStandIn
{
    const byte SqlBatch = 0x01, Reply = 0x04, Login7 = 0x10, PreLogin = 0x12;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;

    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        var tcp = new TcpListener(IPAddress.Loopback, port);
        tcp.Start();
        Task.Run(() => Browser(port));
        Console.WriteLine("Listening on 127.0.0.1:{0}", port);
        while (true)
        {
            TcpClient client = tcp.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    /// <summary>
    /// SQL Server Browser: a request 0x04 + instance name gets the instance's TCP port.
    /// </summary>
    static void Browser(int port)
    {
        using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434)))
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] req = udp.Receive(ref from);
                if (req.Length < 1 || req[0] != 0x04) continue;
                string inst = Encoding.ASCII.GetString(req, 1, req.Length - 1).TrimEnd('\0');
                byte[] text = Encoding.ASCII.GetBytes(string.Format(
                    "ServerName;{0};InstanceName;{1};IsClustered;No;Version;15.0.2000.5;tcp;{2};;",
                    Dns.GetHostName(), inst, port));
                var resp = new byte[3 + text.Length];
                resp[0] = 0x05;
                resp[1] = (byte)text.Length;
                resp[2] = (byte)(text.Length >> 8);
                text.CopyTo(resp, 3);
                udp.Send(resp, resp.Length, from);
            }
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream net = client.GetStream())
        using (var db = new SqliteConnection("Data Source=:memory:"))
        {
            db.Open();
            try
            {
                byte type;
                byte[] msg;
                while ((msg = ReadMessage(net, out type)) != null)
                {
                    if (type == PreLogin) Send(net, PreLoginReply());
                    else if (type == Login7) Send(net, LoginReply(msg));
                    else if (type == SqlBatch) Send(net, Batch(db, msg));
                    else return;
                }
            }
            catch (IOException) { }
        }
    }

    /// <summary>
    /// Reads packets up to the one marked end of message, and returns their payloads joined.
    /// </summary>
    static byte[] ReadMessage(Stream s, out byte type)
    {
        var body = new MemoryStream();
        type = 0;
        byte[] head = new byte[8];
        do
        {
            if (!ReadFull(s, head, 8)) return null;
            type = head[0];
            int len = (head[2] << 8) | head[3];
            byte[] data = new byte[len - 8];
            if (!ReadFull(s, data, data.Length)) return null;
            body.Write(data, 0, data.Length);
        } while ((head[1] & 0x01) == 0);
        return body.ToArray();
    }

    static bool ReadFull(Stream s, byte[] buf, int n)
    {
        for (int got = 0, r; got < n; got += r)
            if ((r = s.Read(buf, got, n - got)) == 0) return false;
        return true;
    }

    static void Send(Stream s, byte[] payload)
    {
        const int max = 4096 - 8;
        int off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, payload.Length - off);
            bool last = off + n == payload.Length;
            var packet = new byte[n + 8];
            new byte[] { Reply, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 }.CopyTo(packet, 0);
            Array.Copy(payload, off, packet, 8, n);
            s.Write(packet, 0, packet.Length);
            off += n;
        } while (off < payload.Length);
        s.Flush();
    }

    /// <summary>
    /// Version and encryption options; encryption not supported, so the login comes in the clear.
    /// </summary>
    static byte[] PreLoginReply()
    {
        return new byte[] {
            0x00, 0x00, 0x0B, 0x00, 0x06,   // VERSION at 11, 6 bytes
            0x01, 0x00, 0x11, 0x00, 0x01,   // ENCRYPTION at 17, 1 byte
            0xFF,
            15, 0, 0x07, 0xD0, 0, 0,        // 15.0.2000
            0x02 };                         // ENCRYPT_NOT_SUP
    }

    static byte[] LoginReply(byte[] login)
    {
        var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        // Only the integrated-security bit of the login is read, so any user name and password is
        // accepted here, unlike SQL Server, which checks SQL logins; a Windows login is refused
        // here, though SQL Server can accept one.
        if ((login[25] & 0x80) != 0)   // OptionFlags2: integrated security
        {
            Error(w, 18452, "Login failed: integrated security is not supported.");
            Done(w, DoneError, 0);
            return Bytes(w);
        }
        var env = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        // The database asked for in the login is ignored and the session is always reported as in
        // master, where SQL Server would switch to the database named in the login.
        env.Write((byte)1);            // database
        BVarChar(env, "master");
        BVarChar(env, "master");
        Token(w, 0xE3, Bytes(env));    // ENVCHANGE
        var ack = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        ack.Write((byte)1);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });   // TDS 7.4
        BVarChar(ack, "SqlServer stand-in");
        ack.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        Token(w, 0xAD, Bytes(ack));    // LOGINACK
        Done(w, 0, 0);
        return Bytes(w);
    }

    /// <summary>
    /// Runs the batch's text, skipping its ALL_HEADERS, and answers with each result's rows, or
    /// with SQLite's message as an error.
    /// </summary>
    static byte[] Batch(SqliteConnection db, byte[] msg)
    {
        int skip = BitConverter.ToInt32(msg, 0);
        string sql = Encoding.Unicode.GetString(msg, skip, msg.Length - skip);
        var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        try
        {
            using (var cmd = new SqliteCommand(sql, db))
            using (SqliteDataReader r = cmd.ExecuteReader())
            {
                do
                {
                    if (r.FieldCount == 0) continue;
                    var rows = new List<object[]>();
                    while (r.Read())
                    {
                        var row = new object[r.FieldCount];
                        r.GetValues(row);
                        rows.Add(row);
                    }
                    WriteResult(w, r, rows);
                } while (r.NextResult());
                Done(w, DoneCount, Math.Max(r.RecordsAffected, 0));
            }
        }
        catch (SqliteException e)
        {
            Error(w, 50000, e.Message);
            Done(w, DoneError, 0);
        }
        return Bytes(w);
    }

    enum Col { Int, Float, Text }

    static void WriteResult(BinaryWriter w, SqliteDataReader r, List<object[]> rows)
    {
        var cols = new Col[r.FieldCount];
        var meta = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        meta.Write((ushort)cols.Length);
        for (int i = 0; i < cols.Length; i++)
        {
            // Column types are guessed from the values returned, not taken from the declared types
            // as SQL Server reports them: all-integer columns go as 8-byte INTN, any double makes
            // FLTN, and anything else, or a column with no non-null value, goes as NVARCHAR(4000).
            cols[i] = Col.Int;
            bool any = false;
            foreach (object[] row in rows)
            {
                object v = row[i];
                if (v is DBNull) continue;
                any = true;
                if (v is double && cols[i] == Col.Int) cols[i] = Col.Float;
                else if (!(v is long) && !(v is double)) cols[i] = Col.Text;
            }
            if (!any) cols[i] = Col.Text;
            meta.Write(0);                   // user type
            meta.Write((ushort)0x0009);      // nullable, updatable unknown
            if (cols[i] == Col.Int) meta.Write(new byte[] { 0x26, 8 });        // INTN(8)
            else if (cols[i] == Col.Float) meta.Write(new byte[] { 0x6D, 8 });  // FLTN(8)
            else
            {
                meta.Write((byte)0xE7);          // NVARCHAR(4000)
                meta.Write((ushort)8000);
                meta.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });   // Latin1_General_CI_AS
            }
            BVarChar(meta, r.GetName(i));
        }
        Token(w, 0x81, Bytes(meta), false);    // COLMETADATA
        foreach (object[] row in rows)
        {
            w.Write((byte)0xD1);               // ROW
            for (int i = 0; i < cols.Length; i++)
            {
                object v = row[i];
                if (cols[i] == Col.Text)
                {
                    if (v is DBNull) { w.Write((ushort)0xFFFF); continue; }
                    string s = Convert.ToString(v, CultureInfo.InvariantCulture);
                    if (s.Length > 4000) s = s.Substring(0, 4000);
                    w.Write((ushort)(s.Length * 2));
                    w.Write(Encoding.Unicode.GetBytes(s));
                }
                else if (v is DBNull) w.Write((byte)0);
                else
                {
                    w.Write((byte)8);
                    if (cols[i] == Col.Int) w.Write((long)v);
                    else w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture));
                }
            }
        }
        Done(w, DoneCount | DoneMore, rows.Count);
    }

    static void Error(BinaryWriter w, int number, string text)
    {
        var e = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        e.Write(number);
        e.Write((byte)1);      // state
        e.Write((byte)16);     // class
        e.Write((ushort)text.Length);
        e.Write(Encoding.Unicode.GetBytes(text));
        BVarChar(e, "SqlServer stand-in");
        BVarChar(e, "");
        e.Write(1);            // line
        Token(w, 0xAA, Bytes(e));
    }

    static void Done(BinaryWriter w, ushort status, long count)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        // The DONE token always names the command SELECT, whatever statement the batch ran, where
        // SQL Server names the statement actually run.
        w.Write((ushort)0xC1);   // SELECT
        w.Write(count);
    }

    static void Token(BinaryWriter w, byte token, byte[] data, bool withLength = true)
    {
        w.Write(token);
        if (withLength) w.Write((ushort)data.Length);
        w.Write(data);
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    static byte[] Bytes(BinaryWriter w)
    {
        w.Flush();
        return ((MemoryStream)w.BaseStream).ToArray();
    }
}
