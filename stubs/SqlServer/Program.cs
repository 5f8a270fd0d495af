// Stands in for SQL Server, which these machines lack: it speaks as much of TDS 7.4 as
// System.Data.SqlClient uses for the harness's queries and hands every statement to one SQLite
// database, built at start from the .sql scripts named on the command line. It answers nothing
// by itself. Start: dotnet run --project stubs/SqlServer -- [port] sql/schema.sql data.sql
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

static class Program
{
    // SQL_Latin1_General_CP1_CI_AS
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");

    static void Main(string[] args)
    {
        int port = 1433;
        db.Open();
        foreach (string arg in args)
        {
            if (int.TryParse(arg, out int number)) { port = number; continue; }
            using SqliteCommand cmd = db.CreateCommand();
            cmd.CommandText = File.ReadAllText(arg);
            cmd.ExecuteNonQuery();
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Listening on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                while (true)
                {
                    byte type = ReadMessage(stream, out byte[] data);
                    MemoryStream reply = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(reply);
                    // Any message other than prelogin, login, SQL batch or RPC ends the connection
                    // without a reply, where SQL Server answers, for example, an attention with a
                    // DONE.
                    if (type == 0x12) PreLogin(w);
                    else if (type == 0x10) Login(w);
                    else if (type == 0x01) Execute(w, Encoding.Unicode.GetString(data, BitConverter.ToInt32(data, 0), data.Length - BitConverter.ToInt32(data, 0)), new List<SqliteParameter>(), false);
                    else if (type == 0x03) Rpc(w, data);
                    else return;
                    Send(stream, reply.ToArray());
                }
            }
            catch (EndOfStreamException) { }
            catch (IOException) { }
        }
    }

    // A message runs over packets until the one whose status has the end-of-message bit.
    static byte ReadMessage(Stream stream, out byte[] data)
    {
        MemoryStream body = new MemoryStream();
        byte[] header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            byte[] part = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(part);
            body.Write(part);
        } while ((header[1] & 0x01) == 0);
        data = body.ToArray();
        return header[0];
    }

    static void Send(Stream stream, byte[] data)
    {
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(4088, data.Length - offset);
            byte status = (byte)(offset + length == data.Length ? 0x01 : 0x00);
            stream.Write(new byte[] { 0x04, status, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 });
            stream.Write(data, offset, length);
            offset += length;
        } while (offset < data.Length);
    }

    // VERSION and ENCRYPTION = 2: encryption not supported, so the login goes without TLS.
    static void PreLogin(BinaryWriter w)
    {
        w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 12, 0, 0x07, 0xD0, 0, 0, 0x02 });
    }

    // Any login is accepted.
    static void Login(BinaryWriter w)
    {
        Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
        Token(w, 0xAD, t =>
        {
            t.Write((byte)1);
            t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(t, "SQL Server stand-in");
            t.Write(new byte[] { 12, 0, 0x07, 0xD0 });
        });
        Done(w, 0xFD, 0x00, 0);
    }

    // sp_executesql: the statement, its parameter declaration, then the parameters by name.
    static void Rpc(BinaryWriter w, byte[] data)
    {
        int p = BitConverter.ToInt32(data, 0);
        // Every RPC is read as sp_executesql: the procedure name or ID is skipped unread, where
        // SQL Server runs the procedure it names.
        p += BitConverter.ToUInt16(data, p) == 0xFFFF ? 4 : 2 + 2 * BitConverter.ToUInt16(data, p);
        p += 2;
        List<SqliteParameter> parameters = new List<SqliteParameter>();
        while (p < data.Length)
        {
            string name = Encoding.Unicode.GetString(data, p + 1, 2 * data[p]);
            p += 1 + 2 * data[p] + 1;
            byte type = data[p++];
            object value;
            // Only integer and Unicode text parameters are read here, and any other type throws,
            // where SQL Server accepts every parameter type.
            if (type == 0x26)
            {
                int length = data[p + 1];
                p += 2;
                value = length == 0 ? DBNull.Value : length == 8 ? BitConverter.ToInt64(data, p) : (object)BitConverter.ToInt32(data, p);
                p += length;
            }
            else if (type == 0xE7)
            {
                int length = BitConverter.ToUInt16(data, p + 7);
                p += 9;
                value = length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(data, p, length);
                if (length != 0xFFFF) p += length;
            }
            else throw new NotSupportedException("Parameter type 0x" + type.ToString("X2"));
            parameters.Add(new SqliteParameter(name, value));
        }
        Execute(w, (string)parameters[0].Value, parameters.GetRange(2, parameters.Count - 2), true);
        w.Write((byte)0x79);
        w.Write(0);
        Done(w, 0xFE, 0x00, 0);
    }

    // Each result set goes back as COLMETADATA, ROWs and DONE; an SQLite error as ERROR and DONE
    // with the error bit.
    static void Execute(BinaryWriter w, string sql, List<SqliteParameter> parameters, bool inProc)
    {
        byte done = (byte)(inProc ? 0xFF : 0xFD);
        // All connections share one SQLite database and run one statement at a time under this
        // lock, where SQL Server runs sessions side by side.
        lock (db)
        {
            try
            {
                using SqliteCommand cmd = db.CreateCommand();
                cmd.CommandText = sql;
                cmd.Parameters.AddRange(parameters);
                using SqliteDataReader reader = cmd.ExecuteReader();
                do
                {
                    if (reader.FieldCount == 0) continue;
                    bool[] isInt = new bool[reader.FieldCount];
                    w.Write((byte)0x81);
                    w.Write((ushort)reader.FieldCount);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // A column goes back as a 4-byte integer when its SQLite type name
                        // contains INT and as Unicode text otherwise, where SQL Server sends each
                        // column in its own type.
                        isInt[i] = reader.GetDataTypeName(i).ToUpperInvariant().Contains("INT");
                        w.Write(0);
                        w.Write((ushort)0x0001);
                        if (isInt[i]) w.Write(new byte[] { 0x26, 4 });
                        else { w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); }
                        BVarChar(w, reader.GetName(i));
                    }
                    long rows = 0;
                    for (; reader.Read(); rows++)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (isInt[i] && reader.IsDBNull(i)) w.Write((byte)0);
                            else if (isInt[i]) { w.Write((byte)4); w.Write(reader.GetInt32(i)); }
                            else if (reader.IsDBNull(i)) w.Write((ushort)0xFFFF);
                            else
                            {
                                byte[] text = Encoding.Unicode.GetBytes(reader.GetString(i));
                                w.Write((ushort)text.Length);
                                w.Write(text);
                            }
                        }
                    }
                    Done(w, done, 0x11, rows);
                } while (reader.NextResult());
                Done(w, done, (ushort)(reader.RecordsAffected >= 0 ? 0x10 : 0x00), Math.Max(reader.RecordsAffected, 0));
            }
            catch (SqliteException ex)
            {
                Token(w, 0xAA, t =>
                {
                    // Every error carries number 50000, state 1 and severity 16, where SQL Server
                    // sends the actual error's number, state and severity.
                    t.Write(50000);
                    t.Write((byte)1);
                    t.Write((byte)16);
                    t.Write((ushort)ex.Message.Length);
                    t.Write(Encoding.Unicode.GetBytes(ex.Message));
                    BVarChar(t, "SQL Server stand-in");
                    BVarChar(t, "");
                    t.Write(1);
                });
                Done(w, done, 0x02, 0);
            }
        }
    }

    static void Done(BinaryWriter w, byte token, ushort status, long rowCount)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(rowCount);
    }

    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> write)
    {
        MemoryStream body = new MemoryStream();
        write(new BinaryWriter(body));
        w.Write(token);
        w.Write((ushort)body.Length);
        w.Write(body.ToArray());
    }

    static void BVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }
}
