// Stand-in for Microsoft SQL Server. It listens on a loopback port, speaks the part of TDS 7.4
// (MS-TDS) that Mono's SqlClient uses - PRELOGIN, LOGIN7, SQL batches, RPC sp_executesql with typed
// parameters, transaction-manager requests and attention - and runs the SQL on a SQLite database
// file through Mono.Data.Sqlite. The T-SQL to SQLite translation lives in TSqlTranslator.
// Start: mono SqlServer.exe DATABASE-FILE PORT [SCHEMA-SCRIPT.sql ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public class TdsServer : IDisposable
    {
        private readonly string m_DatabaseFile;
        private readonly TcpListener m_Listener;

        public TdsServer(string databaseFile, int port)
        {
            m_DatabaseFile = Path.GetFullPath(databaseFile);
            m_Listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Runs the schema scripts when the database file is new, then listens on 127.0.0.1:PORT
        /// (0 picks a free port) until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe DATABASE-FILE PORT [SCHEMA-SCRIPT.sql ...]");
                Environment.Exit(2);
            }
            bool isNew = !File.Exists(args[0]);
            TdsServer server = new TdsServer(args[0], int.Parse(args[1]));
            for (int i = 2; i < args.Length && isNew; i++)
            {
                server.RunScript(args[i]);
                Console.WriteLine("ran " + args[i]);
            }
            server.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + server.Port + " for " + server.m_DatabaseFile);
            Thread.Sleep(Timeout.Infinite);
        }

        public void RunScript(string scriptFile)
        {
            using (SqliteConnection connection = OpenDatabase())
            {
                foreach (string statement in TSqlTranslator.Translate(File.ReadAllText(scriptFile)))
                {
                    using (SqliteCommand command = new SqliteCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        internal SqliteConnection OpenDatabase()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + m_DatabaseFile);
            connection.Open();
            return connection;
        }

        public void Start()
        {
            m_Listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    new Thread(new TdsSession(this, client).Run) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            m_Listener.Stop();
        }
    }

    /// <summary>
    /// One client connection: reads TDS messages, answers each with one tabular-result message.
    /// </summary>
    internal class TdsSession
    {
        private const byte SqlBatch = 0x01, Rpc = 0x03, TabularResult = 0x04, Attention = 0x06,
            Login7 = 0x10, TransactionManager = 0x0E, PreLogin = 0x12;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private const byte TokenDone = 0xFD, TokenDoneProc = 0xFE, TokenDoneInProc = 0xFF;

        private readonly TdsServer m_Server;
        private readonly TcpClient m_Client;
        private readonly Stream m_Stream;
        private SqliteConnection m_Database;
        private int m_PacketSize = 4096;
        private byte m_PacketId;
        private long m_TransactionId;
        private static long s_LastTransactionId;

        public TdsSession(TdsServer server, TcpClient client)
        {
            m_Server = server;
            m_Client = client;
            m_Stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                m_Database = m_Server.OpenDatabase();
                byte status;
                byte[] message;
                byte type;
                while ((type = ReadMessage(out message, out status)) != 0)
                {
                    // RESETCONNECTION: a pooled connection is handed to a new user.
                    if ((status & 0x18) != 0 && m_TransactionId != 0)
                    {
                        Execute("ROLLBACK");
                        m_TransactionId = 0;
                    }
                    TdsWriter response = new TdsWriter();
                    switch (type)
                    {
                        case PreLogin: WritePreLogin(response); break;
                        case Login7: WriteLogin(response, message); break;
                        case SqlBatch: RunBatch(response, message); break;
                        case Rpc: RunRpc(response, message); break;
                        case TransactionManager: RunTransaction(response, message); break;
                        case Attention: WriteDone(response, TokenDone, DoneAttention, 0, 0); break;
                        default: throw new InvalidDataException("TDS message type " + type + " is not supported");
                    }
                    Send(response.ToArray());
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            finally
            {
                if (m_Database != null)
                {
                    m_Database.Dispose();
                }
                m_Client.Close();
            }
        }

        #region Packets

        private byte ReadMessage(out byte[] message, out byte status)
        {
            MemoryStream data = new MemoryStream();
            byte type = 0;
            status = 0;
            byte[] header;
            do
            {
                header = ReadExactly(8);
                if (header == null)
                {
                    message = null;
                    return 0;
                }
                if (type == 0)
                {
                    type = header[0];
                    status = header[1];
                }
                byte[] body = ReadExactly(((header[2] << 8) | header[3]) - 8);
                data.Write(body, 0, body.Length);
            }
            while ((header[1] & 0x01) == 0);
            message = data.ToArray();
            return type;
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = m_Stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        private void Send(byte[] data)
        {
            int offset = 0;
            do
            {
                int length = Math.Min(m_PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] header = { TabularResult, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0x33, ++m_PacketId, 0 };
                m_Stream.Write(header, 0, 8);
                m_Stream.Write(data, offset, length);
                offset += length;
            }
            while (offset < data.Length);
        }

        #endregion

        #region Login

        private void WritePreLogin(TdsWriter w)
        {
            // Options VERSION, ENCRYPTION (2: not supported, so nothing is encrypted), INSTOPT, MARS:
            // 4 entries of token, offset and length (big-endian) and a terminator, then the data.
            byte[][] options = { new byte[] { 14, 0, 0x0C, 0x1C, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Bytes((byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length);
                offset += options[i].Length;
            }
            w.Bytes(0xFF);
            foreach (byte[] option in options)
            {
                w.Bytes(option);
            }
        }

        private void WriteLogin(TdsWriter w, byte[] login)
        {
            int packetSize = BitConverter.ToInt32(login, 8);
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), 2 * BitConverter.ToUInt16(login, 70));
            if (database.Length == 0)
            {
                database = "master";
            }

            WriteEnvChange(w, 1, Unicode(database), Unicode("master"), true);
            WriteEnvChange(w, 7, ResultSet.Collation, new byte[0], false);
            WriteEnvChange(w, 4, Unicode(packetSize.ToString()), Unicode(m_PacketSize.ToString()), true);

            TdsWriter ack = new TdsWriter();
            ack.Bytes(1, 0x74, 0x00, 0x00, 0x04);
            ack.BVarChar("Microsoft SQL Server");
            ack.Bytes(14, 0, 0x0C, 0x1C);
            w.Bytes(0xAD);
            w.UShort(ack.Length);
            w.Bytes(ack.ToArray());
            WriteDone(w, TokenDone, 0, 0, 0);
            m_PacketSize = packetSize;
        }

        private static byte[] Unicode(string text)
        {
            return Encoding.Unicode.GetBytes(text);
        }

        private void WriteEnvChange(TdsWriter w, byte type, byte[] newValue, byte[] oldValue, bool isText)
        {
            int divisor = isText ? 2 : 1;
            w.Bytes(0xE3);
            w.UShort(3 + newValue.Length + oldValue.Length);
            w.Bytes(type, (byte)(newValue.Length / divisor));
            w.Bytes(newValue);
            w.Bytes((byte)(oldValue.Length / divisor));
            w.Bytes(oldValue);
        }

        #endregion

        #region Requests

        /// <summary>
        /// Skips ALL_HEADERS (the transaction descriptor the client repeats) at the start of a request.
        /// </summary>
        private static int SkipAllHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private void RunBatch(TdsWriter w, byte[] message)
        {
            int start = SkipAllHeaders(message);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            bool ok = Run(w, sql, null, TokenDone);
            WriteDone(w, TokenDone, (ushort)(ok ? 0 : DoneError), 0, 0);
        }

        /// <summary>
        /// sp_executesql (procedure id 10): the statement, the parameter declarations, then the
        /// parameter values by name.
        /// </summary>
        private void RunRpc(TdsWriter w, byte[] message)
        {
            TdsReader r = new TdsReader(message, SkipAllHeaders(message));
            int nameLength = r.UShort();
            string procedure = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "?") : r.Text(nameLength);
            r.UShort();
            bool ok;
            if (!string.Equals(procedure, "sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                WriteError(w, 2812, "Could not find stored procedure '" + procedure + "'.");
                ok = false;
            }
            else
            {
                string sql = null;
                Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; !r.AtEnd; i++)
                {
                    string name = r.Text(r.Byte());
                    r.Byte();
                    object value = r.TypedValue();
                    if (i == 0)
                    {
                        sql = (string)value;
                    }
                    else if (i > 1)
                    {
                        parameters[name] = value;
                    }
                }
                ok = Run(w, sql, parameters, TokenDoneInProc);
                w.Bytes(0x79);
                w.Int(ok ? 0 : 1);
            }
            WriteDone(w, TokenDoneProc, (ushort)(ok ? 0 : DoneError), 0, 0);
        }

        private void RunTransaction(TdsWriter w, byte[] message)
        {
            TdsReader r = new TdsReader(message, SkipAllHeaders(message));
            int request = r.UShort();
            byte[] descriptor = BitConverter.GetBytes(m_TransactionId);
            if (request == 5)
            {
                Execute("BEGIN");
                m_TransactionId = Interlocked.Increment(ref s_LastTransactionId);
                WriteEnvChange(w, 8, BitConverter.GetBytes(m_TransactionId), new byte[0], false);
            }
            else if (request == 7 || request == 8)
            {
                Execute(request == 7 ? "COMMIT" : "ROLLBACK");
                m_TransactionId = 0;
                WriteEnvChange(w, (byte)(request == 7 ? 9 : 10), new byte[0], descriptor, false);
            }
            else
            {
                WriteError(w, 50000, "Transaction request " + request + " is not supported by the stand-in.");
                WriteDone(w, TokenDone, DoneError, 0, 0);
                return;
            }
            WriteDone(w, TokenDone, 0, 0, 0);
        }

        private void Execute(string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, m_Database))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs each statement of the batch, writing its result set and a done token; stops at the
        /// first error, which is written as an ERROR token.
        /// </summary>
        private bool Run(TdsWriter w, string sql, Dictionary<string, object> parameters, byte doneToken)
        {
            foreach (string statement in TSqlTranslator.Translate(sql))
            {
                try
                {
                    using (SqliteCommand command = new SqliteCommand(statement, m_Database))
                    {
                        if (parameters != null)
                        {
                            foreach (KeyValuePair<string, object> parameter in parameters)
                            {
                                command.Parameters.Add(new SqliteParameter(parameter.Key, parameter.Value));
                            }
                        }
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            string verb = statement.Split(' ', '\t', '\r', '\n', '(')[0].ToUpperInvariant();
                            if (reader.FieldCount > 0)
                            {
                                int rows = ResultSet.Write(w, reader);
                                WriteDone(w, doneToken, DoneMore | DoneCount, 0xC1, rows);
                            }
                            else if (verb == "INSERT" || verb == "UPDATE" || verb == "DELETE")
                            {
                                ushort curCmd = (ushort)(verb == "INSERT" ? 0xC3 : verb == "DELETE" ? 0xC4 : 0xC5);
                                WriteDone(w, doneToken, DoneMore | DoneCount, curCmd, reader.RecordsAffected);
                            }
                            else
                            {
                                WriteDone(w, doneToken, DoneMore, 0, 0);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    KeyValuePair<int, string> error = TSqlTranslator.TranslateError(e.Message);
                    WriteError(w, error.Key, error.Value);
                    return false;
                }
            }
            return true;
        }

        private void WriteError(TdsWriter w, int number, string text)
        {
            TdsWriter error = new TdsWriter();
            error.Int(number);
            error.Bytes(1, 16);
            error.UShort(text.Length);
            error.Bytes(Unicode(text));
            error.BVarChar("SqlServer");
            error.BVarChar("");
            error.Int(1);
            w.Bytes(0xAA);
            w.UShort(error.Length);
            w.Bytes(error.ToArray());
        }

        private static void WriteDone(TdsWriter w, byte token, ushort status, ushort command, long rows)
        {
            w.Bytes(token);
            w.UShort(status);
            w.UShort(command);
            w.Bytes(BitConverter.GetBytes(rows));
        }

        #endregion
    }
}
