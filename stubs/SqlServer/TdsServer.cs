// Stand-in for Microsoft SQL Server, used to run the project here: a TDS 7.4 listener (no TLS) in front
// of the SQLite-backed U8 database, enough for System.Data.SqlClient with Encrypt=false.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsServer : IDisposable
    {
        private readonly int port;
        private readonly Database db;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private long lastTransaction;

        /// <summary>Opens the SQLite file; a new one (no tables) gets u8.sql and schema.sql.</summary>
        public TdsServer(int port, string databaseFile)
        {
            this.port = port;
            db = new Database(databaseFile);
        }

        /// <summary>Listens on 127.0.0.1:port and serves each client on its own thread; returns at once.</summary>
        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "tds-accept" }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }  // stopped
                lock (clients) clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true, Name = "tds-session" }.Start();
            }
        }

        public void Dispose()
        {
            try { listener?.Stop(); } catch (SocketException) { }
            lock (clients) { foreach (var c in clients) c.Dispose(); clients.Clear(); }
            db.Dispose();
        }

        private void Serve(TcpClient client)
        {
            var session = new Session { Stream = client.GetStream() };
            try
            {
                client.NoDelay = true;
                while (Read(session.Stream) is var (type, payload) && payload != null)
                {
                    var w = new TdsWriter();
                    try
                    {
                        switch (type)
                        {
                            case 0x12: Send(session, PreLogin(), 0x04); continue;
                            case 0x10: Send(session, Login(payload, out int size), 0x04); session.PacketSize = size; continue;
                            case 0x01:
                            {
                                var r = new TdsReader(payload);
                                r.SkipAllHeaders();
                                Results(w, db.Execute(session, r.Rest(), null), rpc: false);
                                break;
                            }
                            case 0x03: Rpc(session, payload, w); break;
                            case 0x0E: Transaction(session, payload, w); break;
                            // An attention is only acknowledged and nothing is cancelled, since
                            // each request has already finished before the next message is read;
                            // SQL Server stops the running batch.
                            case 0x06: w.Done(0xFD, 0x20, 0, 0); break;  // attention: acknowledged
                            // Other message types, such as bulk load, get error 50000 here, while
                            // SQL Server handles them.
                            default: throw new SqlError(50000, $"The stand-in does not take TDS messages of type 0x{type:X2}.");
                        }
                    }
                    catch (Exception e)
                    {
                        w = new TdsWriter();
                        w.Error(e is SqlError se ? se.Number : 50000, e.Message);
                        w.Done(type == 0x03 ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0);
                    }
                    Send(session, w.ToArray(), 0x04);
                }
            }
            catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
            finally
            {
                try { db.End(session, commit: false); } catch (Exception) { }
                lock (clients) clients.Remove(client);
                client.Dispose();
            }
        }

        private sealed class Session
        {
            public NetworkStream Stream;
            public int PacketSize = 4096;
            public byte PacketId;
            public long Transaction;
        }

        // ---- packets ----

        /// <summary>One message, put together from its packets up to the one with the EOM status bit; null payload at end of stream.</summary>
        private static (byte, byte[]) Read(Stream s)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            byte type = 0;
            while (true)
            {
                if (!ReadFully(s, header, 8)) return (0, null);
                type = header[0];
                int length = header[2] << 8 | header[3];
                var body = new byte[length - 8];
                if (!ReadFully(s, body, body.Length)) return (0, null);
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return (type, message.ToArray());
            }
        }

        private static bool ReadFully(Stream s, byte[] buf, int count)
        {
            for (int got = 0, n; got < count; got += n)
                if ((n = s.Read(buf, got, count - got)) == 0) return false;
            return true;
        }

        private static void Send(Session session, byte[] message, byte type)
        {
            int chunk = session.PacketSize - 8, offset = 0;
            do
            {
                int n = Math.Min(chunk, message.Length - offset);
                bool last = offset + n >= message.Length;
                var packet = new byte[n + 8];
                packet[0] = type; packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8);
                // Every packet carries the same SPID, 51, for all sessions, while SQL Server gives
                // each connection its own.
                packet[5] = 51;  // SPID
                packet[6] = ++session.PacketId;
                Array.Copy(message, offset, packet, 8, n);
                session.Stream.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < message.Length);
            session.Stream.Flush();
        }

        // ---- messages ----

        private static byte[] PreLogin()
        {
            // options VERSION, ENCRYPTION, INSTOPT, MARS (5 bytes each), terminator, then their data
            var w = new TdsWriter();
            (byte token, byte[] data)[] options =
            {
                (0x00, new byte[] { 16, 0, 0x0F, 0xA0, 0, 0 }),
                (0x01, new byte[] { 0x02 }),  // ENCRYPT_NOT_SUP: no TLS at all
                (0x02, new byte[] { 0 }),
                (0x04, new byte[] { 0 }),
            };
            int offset = options.Length * 5 + 1;
            foreach (var (token, data) in options)
            {
                w.U8(token); w.U8((byte)(offset >> 8)); w.U8((byte)offset); w.U8(0); w.U8((byte)data.Length);
                offset += data.Length;
            }
            w.U8(0xFF);
            foreach (var (_, data) in options) w.Bytes(data);
            return w.ToArray();
        }

        /// <summary>
        /// Any login is accepted because user name and password are never read or checked, unlike
        /// SQL Server, which rejects bad credentials. With no database named, UFDATA is used
        /// instead of the login's default database.
        /// </summary>
        private static byte[] Login(byte[] p, out int packetSize)
        {
            int size = BitConverter.ToInt32(p, 8);
            int ib = BitConverter.ToUInt16(p, 68), cch = BitConverter.ToUInt16(p, 70);
            string database = cch > 0 ? Encoding.Unicode.GetString(p, ib, cch * 2) : "UFDATA";
            packetSize = size < 512 ? 4096 : Math.Min(size, 32767);  // used from the next message on
            var w = new TdsWriter();
            w.Login(database, packetSize);
            return w.ToArray();
        }

        private void Rpc(Session session, byte[] payload, TdsWriter w)
        {
            var r = new TdsReader(payload);
            r.SkipAllHeaders();
            ushort nameLength = r.U16();
            string proc = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Unicode(nameLength * 2);
            r.U16();  // option flags
            var values = new List<object>();
            var prms = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            while (!r.AtEnd && r.Peek != 0x80 && r.Peek != 0xFF)
            {
                string name = r.BVarChar();
                r.U8();  // status flags
                object value = r.TypedValue();
                values.Add(value);
                if (values.Count > 2 && name.Length > 0) prms[name] = value;
            }
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && !proc.Equals("sys.sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new SqlError(2812, $"Could not find stored procedure '{proc}'.");
            if (values.Count == 0 || values[0] is not string sql) throw new SqlError(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
            Results(w, db.Execute(session, sql, prms), rpc: true);
        }

        /// <summary>Result sets with their DONE (count of rows), DML statements' DONE with rows affected; the last one final.</summary>
        private static void Results(TdsWriter w, List<StatementResult> results, bool rpc)
        {
            byte token = rpc ? (byte)0xFF : (byte)0xFD;
            for (int i = 0; i < results.Count; i++)
            {
                var s = results[i];
                int more = rpc || i < results.Count - 1 ? 0x01 : 0;
                if (s.Names != null) { w.ResultSet(s); w.Done(token, more | 0x10, 0xC1, s.Rows.Count); }
                else if (s.RowsAffected >= 0) w.Done(token, more | 0x10, 0xC3, s.RowsAffected);
                else w.Done(token, more, 0, 0);
            }
            if (rpc)
            {
                w.U8(0x79); w.U32(0);  // RETURNSTATUS
                w.Done(0xFE, 0, 0xE0, 0);
            }
            else if (results.Count == 0) w.Done(0xFD, 0, 0, 0);
        }

        private void Transaction(Session session, byte[] payload, TdsWriter w)
        {
            var r = new TdsReader(payload);
            r.SkipAllHeaders();
            ushort request = r.U16();
            byte[] descriptor = BitConverter.GetBytes(session.Transaction);
            switch (request)
            {
                case 5: // TM_BEGIN_XACT
                    db.Begin(session);
                    session.Transaction = Interlocked.Increment(ref lastTransaction);
                    w.EnvChange(8, BitConverter.GetBytes(session.Transaction), Array.Empty<byte>());
                    break;
                case 7: // TM_COMMIT_XACT
                case 8: // TM_ROLLBACK_XACT
                    if (!db.End(session, commit: request == 7))
                        throw new SqlError(3902, "The COMMIT/ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    w.EnvChange(request == 7 ? (byte)9 : (byte)10, Array.Empty<byte>(), descriptor);
                    session.Transaction = 0;
                    break;
                // Save points and distributed-transaction requests, which SQL Server serves, fall
                // here and get error 50000.
                default:
                    throw new SqlError(50000, $"The stand-in does not take transaction requests of type {request}.");
            }
            w.Done(0xFD, 0, 0, 0);
        }
    }
}
