// Stand-in for Microsoft SQL Server that hands the work to PostgreSQL.
// This file: the listener, and one client connection: TDS packets, the MARS session multiplexing
// (SMP) that the managed SqlClient uses once MultipleActiveResultSets=True, PRELOGIN and LOGIN7, and
// the dispatch of SQL batches, RPC calls and transaction manager requests to the Backend.
//
// Usage: SqlServerStandIn <port> "<Npgsql connection string>" [--user sh_users] [--password sh_pass]
//                         [--default-db master] [--verbose]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        public static string User = "sh_users", Password = "sh_pass", DefaultDb = "master";

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn <port> \"<Npgsql connection string>\" [--user U] [--password P] [--default-db DB] [--verbose]");
                return 2;
            }
            int port = int.Parse(args[0]);
            Backend.PgConnectionString = args[1];
            for (int i = 2; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--user": User = args[++i]; break;
                    case "--password": Password = args[++i]; break;
                    case "--default-db": DefaultDb = args[++i]; break;
                    case "--verbose": Log.Verbose = true; break;
                }
            }
            // fail early when PostgreSQL cannot be reached
            using (var b = new Backend(DefaultDb)) { }
            // Only the loopback address is bound, so only clients on the same machine can connect,
            // unlike SQL Server, which can take connections over the network.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Log.Write($"SQL Server stand-in listening on 127.0.0.1:{port}, work goes to PostgreSQL");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                var t = new Thread(() => new Connection(client).Run()) { IsBackground = true };
                t.Start();
            }
        }
    }

    sealed class Connection
    {
        readonly TcpClient client;
        readonly Stream ns;
        readonly object writeLock = new();
        Backend backend;
        int packetSize = 4096;
        string loginDb;
        bool marsRequested;
        static int nextSpid = 51;
        readonly int spid = Interlocked.Increment(ref nextSpid);

        sealed class Session
        {
            public ushort Id;
            public uint SendSeq, RecvSeq;
            public MemoryStream Message = new();
            public byte MessageType, FirstStatus;
            public bool InMessage;
        }
        readonly Dictionary<int, Session> sessions = new();
        readonly Session plain = new() { Id = 0xFFFF };

        public Connection(TcpClient c)
        {
            client = c;
            client.NoDelay = true;
            ns = c.GetStream();
        }

        public void Run()
        {
            try
            {
                var first = new byte[1];
                while (true)
                {
                    if (!ReadExact(first, 0, 1)) break;
                    if (first[0] == 0x53) ReadSmp();
                    else
                    {
                        var hdr = new byte[8];
                        hdr[0] = first[0];
                        if (!ReadExact(hdr, 1, 7)) break;
                        int len = hdr[2] << 8 | hdr[3];
                        var body = new byte[Math.Max(0, len - 8)];
                        if (!ReadExact(body, 0, body.Length)) break;
                        OnTdsPacket(plain, hdr, body, 0, body.Length);
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (Exception e) { Log.Write("connection error: " + e); }
            finally
            {
                backend?.Dispose();
                try { client.Close(); } catch { }
            }
        }

        bool ReadExact(byte[] b, int off, int n)
        {
            while (n > 0)
            {
                int r = ns.Read(b, off, n);
                if (r <= 0) return false;
                off += r; n -= r;
            }
            return true;
        }

        // ------------------------------------------------------------------ SMP (MARS)
        void ReadSmp()
        {
            var h = new byte[16];
            h[0] = 0x53;
            if (!ReadExact(h, 1, 15)) throw new IOException("eof");
            byte flags = h[1];
            ushort sid = BitConverter.ToUInt16(h, 2);
            int length = BitConverter.ToInt32(h, 4);
            uint seq = BitConverter.ToUInt32(h, 8);
            var data = new byte[Math.Max(0, length - 16)];
            if (!ReadExact(data, 0, data.Length)) throw new IOException("eof");
            if ((flags & 0x01) != 0)          // SYN
            {
                sessions[sid] = new Session { Id = sid };
                return;
            }
            if ((flags & 0x04) != 0)          // FIN
            {
                sessions.Remove(sid);
                SendSmpControl(sid, 0x04, 0, 0);
                return;
            }
            if ((flags & 0x08) == 0) return;  // ACK: nothing to do, the stand-in does not hold back packets
            if (!sessions.TryGetValue(sid, out var s)) sessions[sid] = s = new Session { Id = sid };
            s.RecvSeq = seq;
            // one or more TDS packets
            int off = 0;
            bool eom = false;
            while (off + 8 <= data.Length)
            {
                int len = data[off + 2] << 8 | data[off + 3];
                var hdr = new byte[8];
                Buffer.BlockCopy(data, off, hdr, 0, 8);
                eom = (hdr[1] & 1) != 0;
                OnTdsPacket(s, hdr, data, off + 8, len - 8);
                off += len;
            }
            if (!eom) SendSmpControl(sid, 0x02, s.SendSeq, s.RecvSeq + 8);   // open the client's window for the rest of the message
        }

        void SendSmpControl(ushort sid, byte flags, uint seq, uint window)
        {
            var h = SmpHeader(flags, sid, 16, seq, window);
            lock (writeLock) { ns.Write(h, 0, 16); ns.Flush(); }
        }

        static byte[] SmpHeader(byte flags, ushort sid, int length, uint seq, uint window)
        {
            var h = new byte[16];
            h[0] = 0x53; h[1] = flags;
            BitConverter.GetBytes(sid).CopyTo(h, 2);
            BitConverter.GetBytes(length).CopyTo(h, 4);
            BitConverter.GetBytes(seq).CopyTo(h, 8);
            BitConverter.GetBytes(window).CopyTo(h, 12);
            return h;
        }

        // ------------------------------------------------------------------ TDS messages
        void OnTdsPacket(Session s, byte[] hdr, byte[] buf, int off, int len)
        {
            byte type = hdr[0], status = hdr[1];
            if (type == TdsConst.Attention)
            {
                // the reply to the request has already gone out whole; acknowledge the attention
                var w = new TdsWriter();
                w.Done(TdsConst.Done, TdsConst.DoneAttn, 0, 0);
                Send(s, w.ToArray());
                return;
            }
            if (!s.InMessage) { s.InMessage = true; s.MessageType = type; s.FirstStatus = status; s.Message.SetLength(0); }
            s.Message.Write(buf, off, len);
            if ((status & 1) == 0) return;
            s.InMessage = false;
            var msg = s.Message.ToArray();
            try { OnMessage(s, s.MessageType, s.FirstStatus, msg); }
            catch (IOException) { throw; }
            catch (Exception e)
            {
                Log.Write("request failed: " + e);
                var w = new TdsWriter();
                w.Message(true, 50000, 1, 16, "The stand-in could not handle the request: " + e.Message, Backend.ServerName, "", 1);
                w.Done(TdsConst.Done, TdsConst.DoneError, 0, 0);
                Send(s, w.ToArray());
            }
        }

        void OnMessage(Session s, byte type, byte status, byte[] msg)
        {
            switch (type)
            {
                case TdsConst.PreLogin: PreLogin(s, msg); return;
                case TdsConst.Login7: Login(s, msg); return;
            }
            if (backend == null) throw new IOException("request before login");
            var w = new TdsWriter();
            if ((status & 0x18) != 0) backend.Reset(w, loginDb);
            var r = new TdsReader(msg);
            switch (type)
            {
                case TdsConst.SqlBatch:
                    {
                        r.SkipAllHeaders();
                        string sql = r.Ucs2(r.Remaining / 2);
                        Log.Sql("batch: " + sql);
                        backend.RunBatch(sql, w);
                        break;
                    }
                case TdsConst.Rpc:
                    {
                        r.SkipAllHeaders();
                        while (!r.Eof)
                        {
                            ushort nameLen = r.U16();
                            string name = null; ushort procId = 0;
                            if (nameLen == 0xFFFF) procId = r.U16(); else name = r.Ucs2(nameLen);
                            r.U16();   // option flags
                            var ps = new List<RpcParam>();
                            while (!r.Eof && r.Remaining > 0 && !(ps.Count >= 0 && (PeekBatchFlag(r))))
                            {
                                var p = new RpcParam { Ordinal = ps.Count };
                                p.Name = r.BVarChar();
                                byte st = r.U8();
                                p.Output = (st & 0x01) != 0;
                                p.Type = r.ReadTypeInfo();
                                p.Value = r.ReadValue(p.Type);
                                ps.Add(p);
                            }
                            Log.Sql($"rpc {name ?? procId.ToString()}: " + string.Join(", ", ps.ConvertAll(p => p.Name + "=" + (p.Value is DBNull ? "NULL" : TdsWriter.ToText(p.Value)))));
                            backend.RunRpc(name, procId, ps, w);
                            if (!r.Eof) r.U8();   // batch separator
                        }
                        break;
                    }
                case TdsConst.TransMgr:
                    r.SkipAllHeaders();
                    backend.TransactionManager(r, w);
                    break;
                default:
                    // Only SQL batches, RPC calls and transaction manager requests are served.
                    // Other message types, such as bulk load, which SQL Server accepts, end up
                    // here and reach the client as error 50000 from the handler in OnTdsPacket.
                    throw new NotSupportedException($"packet type 0x{type:X2}");
            }
            Send(s, w.ToArray());
        }

        static bool PeekBatchFlag(TdsReader r)
        {
            int save = r.Pos;
            byte b = r.U8();
            r.Pos = save;
            return b == 0x80 || b == 0xFF || b == 0xFE;
        }

        /// <summary>Sends one reply message, cut into TDS packets (each in its own SMP DATA packet under MARS).</summary>
        void Send(Session s, byte[] payload, byte type = TdsConst.Reply)
        {
            int max = packetSize - 8;
            int off = 0;
            byte packetId = 1;
            lock (writeLock)
            {
                do
                {
                    int n = Math.Min(max, payload.Length - off);
                    bool last = off + n >= payload.Length;
                    var pkt = new byte[8 + n];
                    pkt[0] = type; pkt[1] = (byte)(last ? 1 : 0);
                    pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8);
                    pkt[4] = (byte)(spid >> 8); pkt[5] = (byte)spid;
                    pkt[6] = packetId++; pkt[7] = 0;
                    Buffer.BlockCopy(payload, off, pkt, 8, n);
                    if (s != plain)
                    {
                        s.SendSeq++;
                        var h = SmpHeader(0x08, s.Id, 16 + pkt.Length, s.SendSeq, s.RecvSeq + 8);
                        ns.Write(h, 0, 16);
                    }
                    ns.Write(pkt, 0, pkt.Length);
                    off += n;
                } while (off < payload.Length);
                ns.Flush();
            }
        }

        // ------------------------------------------------------------------ PRELOGIN / LOGIN7
        void PreLogin(Session s, byte[] msg)
        {
            // read the client's options: only MARS matters
            int i = 0;
            while (i + 5 <= msg.Length && msg[i] != 0xFF)
            {
                byte token = msg[i];
                int off = msg[i + 1] << 8 | msg[i + 2], len = msg[i + 3] << 8 | msg[i + 4];
                if (token == 4 && len >= 1 && off < msg.Length) marsRequested = msg[off] != 0;
                i += 5;
            }
            // The reply always reports encryption as not supported, whatever the client asked for,
            // so no TLS is ever set up. SQL Server negotiates encryption in this exchange, and a
            // client that insists on it cannot connect to this stub.
            var opts = new List<(byte token, byte[] data)>
            {
                (0, new byte[] { 13, 0, 0x0F, 0xA1, 0, 0 }),   // version 13.0.4001
                (1, new byte[] { 2 }),                          // ENCRYPT_NOT_SUP
                (2, new byte[] { 0 }),                          // instance: ok
                (3, Array.Empty<byte>()),                       // thread id
                (4, new byte[] { (byte)(marsRequested ? 1 : 0) }),
            };
            var ms = new MemoryStream();
            int dataOff = opts.Count * 5 + 1;
            foreach (var (token, data) in opts)
            {
                ms.WriteByte(token);
                ms.WriteByte((byte)(dataOff >> 8)); ms.WriteByte((byte)dataOff);
                ms.WriteByte((byte)(data.Length >> 8)); ms.WriteByte((byte)data.Length);
                dataOff += data.Length;
            }
            ms.WriteByte(0xFF);
            foreach (var (_, data) in opts) ms.Write(data, 0, data.Length);
            Send(s, ms.ToArray());
        }

        void Login(Session s, byte[] msg)
        {
            var r = new TdsReader(msg);
            int reqPacket = BitConverter.ToInt32(msg, 8);
            string Field(int at, bool password = false)
            {
                int off = BitConverter.ToUInt16(msg, at), len = BitConverter.ToUInt16(msg, at + 2);
                if (len == 0 || off + len * 2 > msg.Length) return "";
                var b = new byte[len * 2];
                Buffer.BlockCopy(msg, off, b, 0, b.Length);
                if (password)
                    for (int i = 0; i < b.Length; i++) { byte x = (byte)(b[i] ^ 0xA5); b[i] = (byte)((x >> 4) | (x << 4)); }
                return Encoding.Unicode.GetString(b);
            }
            string user = Field(40), pass = Field(44, true), app = Field(48), db = Field(68);
            var w = new TdsWriter();
            // Only the single login given on the command line is accepted. The user name is
            // compared ignoring case and the password exactly. SQL Server instead checks its own
            // logins and can also offer Windows authentication, which this stub does not handle.
            if (!string.Equals(user, Program.User, StringComparison.OrdinalIgnoreCase) || pass != Program.Password)
            {
                w.Message(true, 18456, 1, 14, $"Login failed for user '{user}'.", Backend.ServerName, "", 1);
                w.Done(TdsConst.Done, TdsConst.DoneError, 0, 0);
                Send(s, w.ToArray());
                throw new IOException("login failed");
            }
            loginDb = string.IsNullOrEmpty(db) ? Program.DefaultDb : db;
            try { backend = new Backend(loginDb); }
            catch (Exception e)
            {
                w.Message(true, 4060, 1, 11, "Cannot open database \"" + loginDb + "\" requested by the login: " + e.Message, Backend.ServerName, "", 1);
                w.Done(TdsConst.Done, TdsConst.DoneError, 0, 0);
                Send(s, w.ToArray());
                throw new IOException("backend failed");
            }
            int newPacket = reqPacket >= 512 && reqPacket <= 32767 ? reqPacket : 4096;
            w.EnvChangeString(1, loginDb, "master");
            w.Message(false, 5701, 2, 0, $"Changed database context to '{loginDb}'.", Backend.ServerName, "", 1);
            w.EnvChangeBinary(7, TdsConst.Collation, Array.Empty<byte>());
            w.EnvChangeString(2, "us_english", "");
            // The product version sent back is always 13.0.4001, whatever PostgreSQL server does
            // the work, while SQL Server reports its own version.
            w.LoginAck("Microsoft SQL Server", 13, 0, 4001);
            w.EnvChangeString(4, newPacket.ToString(), "4096");
            w.Done(TdsConst.Done, 0, 0, 0);
            Send(s, w.ToArray());
            packetSize = newPacket;
            Log.Sql($"login {user} app={app} db={loginDb} packet={newPacket} mars={marsRequested}");
        }
    }
}
