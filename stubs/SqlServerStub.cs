// Stand-in for SQL Server, which can't be had here: a TCP server that speaks as much TDS 7.4 as
// System.Data.SqlClient uses (pre-login without TLS, login, RPC calls with their parameters,
// result sets, output parameters and errors) and runs the portal's stored procedures over the
// in-memory tables of PortalDatabase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Stubs
{
    /// <summary>
    /// A TDS type: its code and length (nvarchar: maximum bytes, 0xFFFF for max; else value bytes).
    /// </summary>
    public readonly record struct SqlType(byte Code, int Length);

    /// <summary>
    /// The SQL Server stand-in: listens on 127.0.0.1 with a database of empty tables.
    /// </summary>
    public sealed class SqlServerStub : IDisposable
    {
        private const int PACKET_SIZE = 4096;
        private const byte NVARCHAR = 0xE7, INTN = 0x26, BITN = 0x68, DATETIMN = 0x6F;

        /// <summary>
        /// SQL_Latin1_General_CP1_CI_AS, the collation of every string.
        /// </summary>
        private static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime SQL_EPOCH = new DateTime(1900, 1, 1);

        private readonly TcpListener _listener;
        private readonly PortalDatabase _database = new PortalDatabase();

        /// <summary>
        /// Starts listening; port 0 takes a free one.
        /// </summary>
        public SqlServerStub(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        public int Port { get; }

        public void Dispose() => _listener.Stop();

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        /// <summary>
        /// Answers each message of one connection until the client closes it.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        var (type, data) = ReadMessage(stream);
                        // Only pre-login, login, RPC and attention messages are answered; any
                        // other type, such as a SQL batch, throws an IOException that ends the
                        // connection in this stub, whereas SQL Server runs batches.
                        byte[] reply = type switch
                        {
                            0x12 => PreLogin(),
                            0x10 => Login(),
                            0x03 => Rpc(data),
                            0x06 => Tokens(w => Done(w, 0xFD, 0x0020, 0, 0)),
                            _ => throw new IOException($"Unexpected message type 0x{type:X2}."),
                        };
                        WriteMessage(stream, reply);
                    }
                }
                catch (IOException)
                {
                    // The client has gone.
                }
            }
        }

        /// <summary>
        /// Reads the packets of one message; the last carries status bit 0x01.
        /// </summary>
        private static (byte Type, byte[] Data) ReadMessage(Stream stream)
        {
            var data = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                stream.ReadExactly(header);
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                stream.ReadExactly(body);
                data.Write(body);
                if ((header[1] & 0x01) != 0)
                {
                    return (header[0], data.ToArray());
                }
            }
        }

        /// <summary>
        /// Sends a reply in packets no larger than the packet size announced at login.
        /// </summary>
        private static void WriteMessage(Stream stream, byte[] message)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PACKET_SIZE - 8, message.Length - offset);
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + length == message.Length ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                // The SPID bytes of the header stay 0, where SQL Server puts the session's id.
                packet[6] = packetId++;
                Array.Copy(message, offset, packet, 8, length);
                stream.Write(packet);
                offset += length;
            }
            while (offset < message.Length);
        }

        /// <summary>
        /// VERSION, then ENCRYPTION 0x02: encryption is not supported, so no TLS follows.
        /// </summary>
        private static byte[] PreLogin() =>
            new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 0x10, 0x00, 0x10, 0x00, 0x00, 0x00, 0x02 };

        /// <summary>
        /// Any login is taken: the collation, the login acknowledgement, the packet size, DONE.
        /// </summary>
        private static byte[] Login() => Tokens(w =>
        {
            Token(w, 0xE3, t =>
            {
                t.Write((byte)7);
                t.Write((byte)COLLATION.Length);
                t.Write(COLLATION);
                t.Write((byte)0);
            });
            Token(w, 0xAD, t =>
            {
                t.Write((byte)0x01);
                t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                WriteBVarChar(t, "SQL Server stand-in");
                t.Write(new byte[] { 16, 0, 0, 0 });
            });
            Token(w, 0xE3, t =>
            {
                t.Write((byte)4);
                WriteBVarChar(t, PACKET_SIZE.ToString());
                WriteBVarChar(t, PACKET_SIZE.ToString());
            });
            Done(w, 0xFD, 0, 0, 0);
        });

        /// <summary>
        /// Runs one stored procedure call: its result set, its return status, a RETURNVALUE for
        /// each output parameter in the type the call declared, then DONEPROC; or an ERROR.
        /// </summary>
        private byte[] Rpc(byte[] data)
        {
            try
            {
                var r = new BinaryReader(new MemoryStream(data));
                // The ALL_HEADERS block, with its transaction descriptor, is skipped unread, so
                // calls take no part in a client transaction here, unlike SQL Server.
                r.ReadBytes(r.ReadInt32() - 4);
                string procedure = ReadUnicode(r, r.ReadUInt16());
                // The RPC option flags are read and ignored, where SQL Server acts on them.
                r.ReadUInt16();
                var parameters = new List<(string Name, bool Output, SqlType Type)>();
                var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    string name = ReadUnicode(r, r.ReadByte());
                    // Only the by-reference bit of the status flags is used; the default-value bit
                    // is ignored here, unlike SQL Server, which then passes the procedure's
                    // default.
                    bool output = (r.ReadByte() & 0x01) != 0;
                    SqlType type = ReadTypeInfo(r);
                    args[name] = ReadValue(r, type);
                    parameters.Add((name, output, type));
                }
                ResultSet result = _database.Call(procedure, args);
                return Tokens(w =>
                {
                    if (result != null)
                    {
                        WriteResultSet(w, result);
                    }
                    // The return status is always 0 here, where SQL Server sends the value the
                    // procedure returned.
                    w.Write((byte)0x79);
                    w.Write(0);
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        if (parameters[i].Output)
                        {
                            w.Write((byte)0xAC);
                            w.Write((ushort)i);
                            WriteBVarChar(w, parameters[i].Name);
                            w.Write((byte)0x01);
                            w.Write(0);
                            w.Write((ushort)0x0001);
                            WriteTypeInfo(w, parameters[i].Type);
                            WriteValue(w, parameters[i].Type, args[parameters[i].Name]);
                        }
                    }
                    Done(w, 0xFE, 0, 0xE0, 0);
                });
            }
            catch (Exception e) when (e is not IOException)
            {
                int number = e is SqlError error ? error.Number : 50000;
                return Tokens(w =>
                {
                    Token(w, 0xAA, t =>
                    {
                        t.Write(number);
                        t.Write((byte)1);
                        t.Write((byte)16);
                        t.Write((ushort)e.Message.Length);
                        t.Write(Encoding.Unicode.GetBytes(e.Message));
                        WriteBVarChar(t, "127.0.0.1");
                        WriteBVarChar(t, "");
                        t.Write(1);
                    });
                    Done(w, 0xFE, 0x0002, 0xE0, 0);
                });
            }
        }

        /// <summary>
        /// COLMETADATA, a ROW token for each row, then DONEINPROC with the row count.
        /// </summary>
        private static void WriteResultSet(BinaryWriter w, ResultSet result)
        {
            w.Write((byte)0x81);
            w.Write((ushort)result.Columns.Length);
            foreach (var column in result.Columns)
            {
                w.Write(0);
                w.Write((ushort)0x0009);
                WriteTypeInfo(w, column.Type);
                WriteBVarChar(w, column.Name);
            }
            foreach (object[] row in result.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    WriteValue(w, result.Columns[i].Type, row[i]);
                }
            }
            Done(w, 0xFF, 0x0011, 0xC1, result.Rows.Count);
        }

        private static SqlType ReadTypeInfo(BinaryReader r)
        {
            byte code = r.ReadByte();
            switch (code)
            {
                case NVARCHAR:
                    var type = new SqlType(code, r.ReadUInt16());
                    r.ReadBytes(COLLATION.Length);
                    return type;
                case INTN:
                case BITN:
                case DATETIMN:
                    return new SqlType(code, r.ReadByte());
                default:
                    // Parameters of any other type, such as bigint or decimal, fail the call with
                    // error 50000 in this stub, while SQL Server accepts them.
                    throw new NotSupportedException($"The SQL Server stand-in takes no parameters of type 0x{code:X2}.");
            }
        }

        private static void WriteTypeInfo(BinaryWriter w, SqlType type)
        {
            w.Write(type.Code);
            if (type.Code == NVARCHAR)
            {
                w.Write((ushort)type.Length);
                w.Write(COLLATION);
            }
            else
            {
                w.Write((byte)type.Length);
            }
        }

        private static object ReadValue(BinaryReader r, SqlType type)
        {
            if (type.Code == NVARCHAR && type.Length == 0xFFFF)
            {
                // Over 4000 characters: a total length, then chunks up to a zero-length one.
                if (r.ReadUInt64() == ulong.MaxValue)
                {
                    return null;
                }
                var text = new MemoryStream();
                for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
                {
                    text.Write(r.ReadBytes(chunk));
                }
                return Encoding.Unicode.GetString(text.ToArray());
            }
            if (type.Code == NVARCHAR)
            {
                int bytes = r.ReadUInt16();
                return bytes == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(bytes));
            }
            int length = r.ReadByte();
            if (length == 0)
            {
                return null;
            }
            switch (type.Code)
            {
                case BITN:
                    return r.ReadByte() != 0;
                case DATETIMN:
                    // Days since 1900-01-01, then 1/300 seconds since midnight.
                    return SQL_EPOCH.AddDays(r.ReadInt32()).AddTicks(r.ReadUInt32() * TimeSpan.TicksPerSecond / 300);
                default:
                    return length == 8 ? r.ReadInt64() : length == 4 ? r.ReadInt32() : length == 2 ? r.ReadInt16() : r.ReadByte();
            }
        }

        private static void WriteValue(BinaryWriter w, SqlType type, object value)
        {
            if (type.Code == NVARCHAR)
            {
                byte[] text = value == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(value));
                w.Write((ushort)(text?.Length ?? 0xFFFF));
                w.Write(text ?? Array.Empty<byte>());
                return;
            }
            if (value == null)
            {
                w.Write((byte)0);
                return;
            }
            w.Write((byte)type.Length);
            switch (type.Code)
            {
                case BITN:
                    w.Write(Convert.ToBoolean(value));
                    break;
                case DATETIMN:
                    var date = (DateTime)value;
                    w.Write((date.Date - SQL_EPOCH).Days);
                    w.Write((uint)Math.Round(date.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                default:
                    w.Write(BitConverter.GetBytes(Convert.ToInt64(value)), 0, type.Length);
                    break;
            }
        }

        private static string ReadUnicode(BinaryReader r, int characters) =>
            Encoding.Unicode.GetString(r.ReadBytes(characters * 2));

        private static void WriteBVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// DONE (0xFD), DONEINPROC (0xFF) or DONEPROC (0xFE): status, command and row count.
        /// </summary>
        private static void Done(BinaryWriter w, byte token, ushort status, ushort command, long rows)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }

        /// <summary>
        /// A token whose body follows its 2-byte length.
        /// </summary>
        private static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            byte[] bytes = Tokens(body);
            w.Write(token);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        private static byte[] Tokens(Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            write(new BinaryWriter(stream));
            return stream.ToArray();
        }
    }
}
