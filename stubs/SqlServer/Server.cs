// Stand-in for SQL Server, which can't be had on this machine and whose protocol no served package
// speaks. It speaks as much TDS 7.4 as Mono's System.Data.SqlClient needs (PRELOGIN without
// encryption, LOGIN7 with any login, SQL batches, RPC: sp_executesql and stored procedures by name)
// on 127.0.0.1 only, and hands every statement to SQLite (Mono.Data.Sqlite), translating only the
// T-SQL that the program's SQL uses. Every result is what SQLite computes from the stored data.
// Usage: mono SqlServer.exe PORT DATABASE_FILE SCHEMA_FILE (the schema runs when the file is new).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Server
    {
        private const int PacketSize = 4096;

        public static void Main(string[] args)
        {
            TcpListener listener = Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the database (running the schema when the file is new) and serves connections on
        /// background threads. Port 0 takes a free port; the listener tells which.
        /// </summary>
        public static TcpListener Start(int port, string databaseFile, string schemaFile)
        {
            bool isNew = !File.Exists(databaseFile);
            var database = new Database(databaseFile);
            if (isNew)
            {
                database.RunSchema(File.ReadAllText(schemaFile));
            }
            // Listens on the loopback address only, so no other machine can connect. SQL Server
            // listens on the addresses it is configured for.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var acceptor = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client, database)) { IsBackground = true }.Start();
                }
            });
            acceptor.IsBackground = true;
            acceptor.Start();
            return listener;
        }

        private static void Serve(TcpClient client, Database database)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        var reply = new Tokens();
                        switch (type)
                        {
                            case 0x12: // PRELOGIN: options, then VERSION, ENCRYPTION = not supported, INSTOPT, MARS
                                reply.Bytes(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 12, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });
                                break;
                            case 0x10: // LOGIN7: any login is accepted
                                // The packet size the client asks for in LOGIN7 is never read, and
                                // the reply always announces 4096. SQL Server negotiates the size
                                // with the client.
                                reply.Login(PacketSize);
                                break;
                            case 0x01:
                                database.Batch(message, reply);
                                break;
                            case 0x03:
                                database.Rpc(message, reply);
                                break;
                            case 0x06: // attention
                                reply.Done(Tokens.DoneToken, Tokens.Attention, 0, 0);
                                break;
                            default:
                                return;
                        }
                        WriteMessage(stream, reply.ToArray());
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("SQL Server stand-in: connection closed: " + e.Message);
                }
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            byte status;
            type = 0;
            do
            {
                byte[] header = ReadExactly(stream, 8);
                if (header == null)
                {
                    return null;
                }
                type = header[0];
                status = header[1];
                byte[] body = ReadExactly(stream, (header[2] << 8 | header[3]) - 8);
                message.Write(body, 0, body.Length);
            } while ((status & 1) == 0);
            return message.ToArray();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
            }
            return buffer;
        }

        private static void WriteMessage(Stream stream, byte[] payload)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int size = Math.Min(PacketSize - 8, payload.Length - offset);
                var packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + size == payload.Length ? 1 : 0);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, size);
                stream.Write(packet, 0, packet.Length);
                offset += size;
            } while (offset < payload.Length);
        }
    }

    /// <summary>
    /// The SQLite database behind the stand-in, with the procedures that the schema created.
    /// </summary>
    internal sealed class Database
    {
        private static readonly Regex CreateProcedure = new Regex(@"^\s*CREATE\s+PROC(?:EDURE)?\s+(\w+)\s*(.*?)\s+AS\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex ProcedureParameter = new Regex(@"(@\w+)\s+\w+(?:\s*\(\s*\d+\s*\))?(?:\s*=\s*('[^']*'|[^,\s]+))?");
        private static readonly Regex ProcedureCall = new Regex(@"^\s*(?:EXEC(?:UTE)?\s+)?(\w+)\s*;?\s*$", RegexOptions.IgnoreCase);

        private readonly SqliteConnection connection;
        private string lastError;

        public Database(string file)
        {
            connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            Query("CREATE TABLE IF NOT EXISTS __procedures (name TEXT PRIMARY KEY, parameters TEXT, body TEXT)", null);
        }

        public void RunSchema(string schema)
        {
            foreach (string batch in Regex.Split(schema, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (!RunText(batch, NoParameters(), new Tokens(), Tokens.DoneToken))
                {
                    throw new InvalidDataException("schema: " + lastError);
                }
            }
        }

        public void Batch(byte[] message, Tokens reply)
        {
            int headers = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            // All connections share one SQLite connection, and this lock lets only one batch or
            // call run at a time. SQL Server runs sessions concurrently.
            lock (connection)
            {
                bool ok = RunBatch(sql, NoParameters(), reply, Tokens.DoneToken);
                reply.Done(Tokens.DoneToken, (ushort)(ok ? 0 : Tokens.Failed), 0, 0);
            }
        }

        public void Rpc(byte[] message, Tokens reply)
        {
            var request = new Request(message, BitConverter.ToInt32(message, 0));
            int nameLength = request.UInt16();
            // Only procedure id 10 is mapped. Any other id gives an empty name, which leads to the
            // error that no such procedure exists, whereas SQL Server also accepts other special
            // ids such as those of sp_prepare and sp_execute.
            string name = nameLength == 0xFFFF ? (request.UInt16() == 10 ? "sp_executesql" : "") : request.Unicode(nameLength);
            request.UInt16(); // option flags
            var values = new List<object>();
            var parameters = NoParameters();
            while (request.More)
            {
                string parameter = request.Unicode(request.Byte());
                // The status flags, including the one that marks an OUTPUT parameter, are read and
                // dropped, so no output values are ever sent back. SQL Server returns them in
                // RETURNVALUE tokens.
                request.Byte(); // status flags
                values.Add(request.Value());
                parameters[parameter] = values[values.Count - 1];
            }
            lock (connection)
            {
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    // The statement and its declaration come first; the values are bound by name.
                    string sql = (string)values[0];
                    bool ok = RunBatch(sql, parameters, reply, Tokens.DoneInProc);
                    reply.ReturnStatus(ok ? 0 : -6);
                    reply.Done(Tokens.DoneProc, (ushort)(ok ? 0 : Tokens.Failed), 0, 0);
                }
                else
                {
                    RunProcedure(Translate(name), parameters, reply, 0);
                }
            }
        }

        private static Dictionary<string, object> NoParameters()
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bdbo\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A batch that is only a procedure's name runs that procedure with no parameters, as SQL Server does.
        /// </summary>
        private bool RunBatch(string sql, Dictionary<string, object> parameters, Tokens reply, byte token)
        {
            Match call = ProcedureCall.Match(Translate(sql));
            return call.Success && FindProcedure(call.Groups[1].Value) != null
                ? RunProcedure(call.Groups[1].Value, NoParameters(), reply, Tokens.More)
                : RunText(sql, parameters, reply, token);
        }

        /// <summary>
        /// Runs a text of statements (or keeps a CREATE PROCEDURE); false after the first one that fails.
        /// </summary>
        private bool RunText(string sql, Dictionary<string, object> parameters, Tokens reply, byte token)
        {
            sql = Translate(sql);
            Match create = CreateProcedure.Match(sql);
            if (create.Success)
            {
                // A CREATE PROCEDURE is neither checked nor compiled. Its name, parameter text and
                // body are kept as text and run only when the procedure is called, so a syntax
                // error shows up only then. SQL Server reports such errors when the procedure is
                // created.
                Query("INSERT OR REPLACE INTO __procedures (name, parameters, body) VALUES (@name, @parameters, @body)", new Dictionary<string, object>
                {
                    { "@name", create.Groups[1].Value.ToLowerInvariant() }, { "@parameters", create.Groups[2].Value }, { "@body", create.Groups[3].Value }
                });
                reply.Done(token, Tokens.More, 0, 0);
                return true;
            }
            foreach (string statement in Split(sql))
            {
                if (!RunStatement(statement, parameters, reply, token))
                {
                    return false;
                }
            }
            return true;
        }

        private string[] FindProcedure(string name)
        {
            List<object[]> rows = Query("SELECT parameters, body FROM __procedures WHERE name = @name", new Dictionary<string, object> { { "@name", name.ToLowerInvariant() } });
            return rows.Count == 0 ? null : new[] { (string)rows[0][0], (string)rows[0][1] };
        }

        /// <summary>
        /// Runs a stored procedure with the call's values and the declared defaults, as SQL Server does.
        /// </summary>
        private bool RunProcedure(string name, Dictionary<string, object> supplied, Tokens reply, ushort more)
        {
            string[] procedure = FindProcedure(name);
            if (procedure == null)
            {
                reply.Error(2812, "Could not find stored procedure '" + name + "'.", name);
                reply.Done(Tokens.DoneProc, (ushort)(Tokens.Failed | more), 0, 0);
                return false;
            }
            var values = NoParameters();
            foreach (Match declared in ProcedureParameter.Matches(procedure[0]))
            {
                string parameter = declared.Groups[1].Value;
                object value;
                if (supplied.TryGetValue(parameter, out value))
                {
                    values[parameter] = value;
                }
                else if (declared.Groups[2].Success)
                {
                    values[parameter] = Literal(declared.Groups[2].Value);
                }
                else
                {
                    reply.Error(201, "Procedure or function '" + name + "' expects parameter '" + parameter + "', which was not supplied.", name);
                    reply.Done(Tokens.DoneProc, (ushort)(Tokens.Failed | more), 0, 0);
                    return false;
                }
            }
            bool ok = RunText(procedure[1], values, reply, Tokens.DoneInProc);
            reply.ReturnStatus(ok ? 0 : -6);
            reply.Done(Tokens.DoneProc, (ushort)((ok ? 0 : Tokens.Failed) | more), 0, 0);
            return ok;
        }

        private static object Literal(string text)
        {
            if (text.Equals("NULL", StringComparison.OrdinalIgnoreCase))
            {
                return DBNull.Value;
            }
            if (text.StartsWith("'"))
            {
                return text.Substring(1, text.Length - 2);
            }
            long whole;
            return long.TryParse(text, out whole) ? (object)whole : double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits at the semicolons that stand outside quotes and brackets.
        /// </summary>
        private static List<string> Split(string sql)
        {
            var statements = new List<string>();
            var current = new StringBuilder();
            char closing = '\0';
            foreach (char c in sql + ";")
            {
                if (closing != '\0')
                {
                    closing = c == closing ? '\0' : closing;
                }
                else if (c == '\'' || c == '[')
                {
                    closing = c == '[' ? ']' : c;
                }
                else if (c == ';')
                {
                    if (current.ToString().Trim().Length > 0)
                    {
                        statements.Add(current.ToString());
                    }
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            return statements;
        }

        private bool RunStatement(string sql, Dictionary<string, object> parameters, Tokens reply, byte token)
        {
            string verb = sql.TrimStart().Split(' ', '\r', '\n', '\t')[0].ToUpperInvariant();
            ushort command = (ushort)(verb == "SELECT" ? 0xC1 : verb == "INSERT" ? 0xC3 : verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0);
            try
            {
                using (SqliteCommand statement = Command(sql, parameters))
                using (SqliteDataReader reader = statement.ExecuteReader())
                {
                    if (reader.FieldCount > 0)
                    {
                        var rows = new List<object[]>();
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                        var columns = new Column[reader.FieldCount];
                        for (int i = 0; i < columns.Length; i++)
                        {
                            columns[i] = Column.Of(reader.GetName(i), reader.GetDataTypeName(i), rows, i);
                        }
                        reply.Result(columns, rows);
                        reply.Done(token, Tokens.More | Tokens.Count, 0xC1, rows.Count);
                    }
                    else
                    {
                        reply.Done(token, (ushort)(Tokens.More | (command != 0 ? Tokens.Count : 0)), command, Math.Max(reader.RecordsAffected, 0));
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                lastError = e.Message;
                // Every SQLite failure goes out as error 50000, class 16, carrying SQLite's
                // message. SQL Server gives each kind of error its own number, such as 2627 for a
                // duplicate key.
                reply.Error(50000, e.Message, "");
                reply.Done(token, Tokens.More | Tokens.Failed, command, 0);
                return false;
            }
        }

        private SqliteCommand Command(string sql, Dictionary<string, object> parameters)
        {
            var statement = new SqliteCommand(sql, connection);
            foreach (Match name in Regex.Matches(sql, @"@\w+"))
            {
                object value;
                if (parameters != null && !statement.Parameters.Contains(name.Value) && parameters.TryGetValue(name.Value, out value))
                {
                    statement.Parameters.Add(new SqliteParameter(name.Value, value));
                }
            }
            return statement;
        }

        private List<object[]> Query(string sql, Dictionary<string, object> parameters)
        {
            var rows = new List<object[]>();
            using (SqliteCommand statement = Command(sql, parameters))
            using (SqliteDataReader reader = statement.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }

    /// <summary>
    /// A result column: its name and the TDS type that its declared type (or else its values) gives.
    /// </summary>
    internal sealed class Column
    {
        public string Name;
        public byte Type;
        public byte Length;

        public static Column Of(string name, string declared, List<object[]> rows, int index)
        {
            string type = (declared ?? "").ToUpperInvariant();
            if (type.Length == 0)
            {
                // An expression's column is typed from its values.
                object sample = rows.ConvertAll(r => r[index]).Find(v => v != null && !(v is DBNull));
                type = sample is long ? (rows.Exists(r => r[index] is long && (long)r[index] != (int)(long)r[index]) ? "BIGINT" : "INT")
                    : sample is double ? "FLOAT" : "NVARCHAR";
            }
            // String columns of any declared length go out as nvarchar(max) with one fixed
            // collation, and DATE columns as 8-byte datetime. SQL Server sends each column's own
            // type and length.
            var column = new Column { Name = name, Type = 0x26 };
            if (type.StartsWith("TINYINT")) column.Length = 1;
            else if (type.StartsWith("SMALLINT")) column.Length = 2;
            else if (type.StartsWith("BIGINT")) column.Length = 8;
            else if (type.Contains("INT")) column.Length = 4;
            else if (type.StartsWith("BIT")) { column.Type = 0x68; column.Length = 1; }
            else if (type.StartsWith("REAL")) { column.Type = 0x6D; column.Length = 4; }
            else if (type.StartsWith("FLOAT") || type.StartsWith("DOUBLE")) { column.Type = 0x6D; column.Length = 8; }
            else if (type.StartsWith("DATE")) { column.Type = 0x6F; column.Length = 8; }
            else column.Type = 0xE7;
            return column;
        }
    }

    /// <summary>
    /// The tokens of one reply, in the order they are written.
    /// </summary>
    internal sealed class Tokens
    {
        public const byte DoneToken = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        public const ushort More = 0x01, Failed = 0x02, Count = 0x10, Attention = 0x20;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        private readonly MemoryStream buffer = new MemoryStream();
        private readonly BinaryWriter writer;

        public Tokens()
        {
            writer = new BinaryWriter(buffer);
        }

        public byte[] ToArray()
        {
            writer.Flush();
            return buffer.ToArray();
        }

        public void Bytes(byte[] bytes)
        {
            writer.Write(bytes);
        }

        private void Text(string text, bool wide)
        {
            if (wide) writer.Write((ushort)text.Length); else writer.Write((byte)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// ENVCHANGE database, collation and packet size, LOGINACK for TDS 7.4, DONE.
        /// </summary>
        public void Login(int packetSize)
        {
            writer.Write((byte)0xE3);
            writer.Write((ushort)(3 + 2 * 12));
            writer.Write((byte)1);
            // The database change always names master, whatever database the login asked for. SQL
            // Server reports the database it switched to.
            Text("master", false);
            Text("master", false);
            writer.Write((byte)0xE3);
            writer.Write((ushort)8);
            writer.Write((byte)7);
            writer.Write((byte)5);
            writer.Write(Collation);
            writer.Write((byte)0);
            string size = packetSize.ToString(CultureInfo.InvariantCulture);
            writer.Write((byte)0xE3);
            writer.Write((ushort)(3 + 4 * size.Length));
            writer.Write((byte)4);
            Text(size, false);
            Text(size, false);
            string name = "SQL Server stand-in";
            writer.Write((byte)0xAD);
            writer.Write((ushort)(10 + 2 * name.Length));
            writer.Write((byte)1);
            // LOGINACK always reports TDS 7.4, whatever version the client sent, whereas SQL
            // Server answers with the version it agrees on.
            writer.Write(new byte[] { 0x74, 0, 0, 4 });
            Text(name, false);
            writer.Write(new byte[] { 12, 0, 0x07, 0xD0 });
            Done(DoneToken, 0, 0, 0);
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            writer.Write(token);
            writer.Write(status);
            writer.Write(command);
            writer.Write(count);
        }

        public void ReturnStatus(int value)
        {
            writer.Write((byte)0x79);
            writer.Write(value);
        }

        public void Error(int number, string message, string procedure)
        {
            string server = "stand-in";
            writer.Write((byte)0xAA);
            writer.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 2 * procedure.Length + 4));
            writer.Write(number);
            writer.Write((byte)1);
            writer.Write((byte)16);
            Text(message, true);
            Text(server, false);
            Text(procedure, false);
            writer.Write(1);
        }

        /// <summary>
        /// COLMETADATA, then a ROW for each row.
        /// </summary>
        public void Result(Column[] columns, List<object[]> rows)
        {
            writer.Write((byte)0x81);
            writer.Write((ushort)columns.Length);
            foreach (Column column in columns)
            {
                writer.Write(0u);
                // Every column is announced as nullable, even where the table declares NOT NULL,
                // unlike SQL Server.
                writer.Write((ushort)1); // nullable
                writer.Write(column.Type);
                if (column.Type == 0xE7)
                {
                    writer.Write((ushort)0xFFFF); // nvarchar(max): values go as PLP
                    writer.Write(Collation);
                }
                else
                {
                    writer.Write(column.Length);
                }
                Text(column.Name, false);
            }
            foreach (object[] row in rows)
            {
                writer.Write((byte)0xD1);
                for (int i = 0; i < columns.Length; i++)
                {
                    Value(columns[i], row[i]);
                }
            }
        }

        private void Value(Column column, object value)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            if (value == null || value is DBNull)
            {
                if (column.Type == 0xE7) writer.Write(ulong.MaxValue); else writer.Write((byte)0);
                return;
            }
            if (column.Type == 0xE7)
            {
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, invariant));
                writer.Write((ulong)text.Length);
                if (text.Length > 0)
                {
                    writer.Write(text.Length);
                    writer.Write(text);
                }
                writer.Write(0);
                return;
            }
            writer.Write(column.Length);
            if (column.Type == 0x26)
            {
                if (column.Length == 1) writer.Write(Convert.ToByte(value, invariant));
                else if (column.Length == 2) writer.Write(Convert.ToInt16(value, invariant));
                else if (column.Length == 4) writer.Write(Convert.ToInt32(value, invariant));
                else writer.Write(Convert.ToInt64(value, invariant));
            }
            else if (column.Type == 0x68)
            {
                writer.Write((byte)(Convert.ToBoolean(value, invariant) ? 1 : 0));
            }
            else if (column.Type == 0x6D)
            {
                if (column.Length == 4) writer.Write(Convert.ToSingle(value, invariant)); else writer.Write(Convert.ToDouble(value, invariant));
            }
            else
            {
                DateTime date = Convert.ToDateTime(value, invariant);
                writer.Write((date.Date - BaseDate).Days);
                writer.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
            }
        }
    }

    /// <summary>
    /// Reads an RPC request: names as UCS-2, and typed parameter values turned into SQLite's.
    /// </summary>
    internal sealed class Request
    {
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        private readonly byte[] data;
        private int position;

        public Request(byte[] data, int position)
        {
            this.data = data;
            this.position = position;
        }

        public bool More
        {
            get { return position < data.Length; }
        }

        public byte Byte()
        {
            return data[position++];
        }

        public int UInt16()
        {
            return Bytes(2)[0] | data[position - 1] << 8;
        }

        public string Unicode(int characters)
        {
            return Encoding.Unicode.GetString(Bytes(2 * characters));
        }

        private byte[] Bytes(int count)
        {
            var bytes = new byte[count];
            Buffer.BlockCopy(data, position, bytes, 0, count);
            position += count;
            return bytes;
        }

        /// <summary>
        /// A TYPE_INFO and its value: INTN, BITN, FLTN, DATETIMN, (N)VARCHAR/(N)CHAR with PLP, or NULL.
        /// </summary>
        public object Value()
        {
            byte type = Byte();
            if (type == 0x26 || type == 0x68 || type == 0x6D || type == 0x6F)
            {
                Byte(); // maximum length
                int length = Byte();
                if (length == 0)
                {
                    return DBNull.Value;
                }
                byte[] bytes = Bytes(length);
                if (type == 0x6D)
                {
                    return length == 4 ? BitConverter.ToSingle(bytes, 0) : BitConverter.ToDouble(bytes, 0);
                }
                if (type == 0x6F)
                {
                    DateTime date = length == 8
                        ? BaseDate.AddDays(BitConverter.ToInt32(bytes, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytes, 4) / 0.3))
                        : BaseDate.AddDays(BitConverter.ToUInt16(bytes, 0)).AddMinutes(BitConverter.ToUInt16(bytes, 2));
                    return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                }
                return length == 1 ? bytes[0] : length == 2 ? BitConverter.ToInt16(bytes, 0) : length == 4 ? BitConverter.ToInt32(bytes, 0) : BitConverter.ToInt64(bytes, 0);
            }
            if (type == 0xE7 || type == 0xEF || type == 0xA7 || type == 0xAF)
            {
                int maximum = UInt16();
                Bytes(5); // collation
                byte[] text = maximum == 0xFFFF ? Plp() : Short();
                if (text == null)
                {
                    return DBNull.Value;
                }
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(text) : Encoding.GetEncoding(1252).GetString(text);
            }
            // Other parameter types throw here. Serve catches the exception and closes the
            // connection, whereas SQL Server accepts types such as decimal, uniqueidentifier and
            // varbinary.
            throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }

        private byte[] Short()
        {
            int length = UInt16();
            return length == 0xFFFF ? null : Bytes(length);
        }

        private byte[] Plp()
        {
            if (BitConverter.ToUInt64(Bytes(8), 0) == ulong.MaxValue)
            {
                return null;
            }
            var text = new MemoryStream();
            for (int chunk = BitConverter.ToInt32(Bytes(4), 0); chunk != 0; chunk = BitConverter.ToInt32(Bytes(4), 0))
            {
                text.Write(Bytes(chunk), 0, chunk);
            }
            return text.ToArray();
        }
    }
}
