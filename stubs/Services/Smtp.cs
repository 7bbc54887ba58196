// Stand-in for the SMTP server that ssMail (and through it ssGenerateMail.GenerateInstantMail and
// ssDigitMail) sends to: host/port/user/password from key data SCH_MAIL_*. Plain SMTP (no TLS, so
// SCH_MAIL_EnableSsl is false) with AUTH LOGIN/PLAIN checked against data/smtp-users.txt; each
// accepted message is kept as one .eml file (envelope in X-Envelope-* lines) in $SERVICES_DIR/mail.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ServicesStandIn;

/// <summary>
/// Listens on the loopback address only and writes each accepted message to a file instead of
/// delivering it, unlike a real SMTP server, which takes remote connections and relays mail to the
/// recipients' domains.
/// </summary>
class Smtp(int port, string folder)
{
    public int Port => port;
    static int count;

    public void Run()
    {
        Directory.CreateDirectory(folder);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => { try { Session(client); } catch (Exception e) { Console.WriteLine("smtp: " + e.Message); } finally { client.Close(); } }).Start();
        }
    }

    static string B64(string s) { try { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); } catch { return null; } }

    static bool Known(string user, string password) =>
        Program.Records("smtp-users.txt").Any(r => r[0] == user && r.Length > 1 && r[1] == password);

    void Session(TcpClient client)
    {
        var stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.UTF8);
        var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
        writer.WriteLine("220 127.0.0.1 SMTP stand-in ready");
        string from = null, user = null; var to = new List<string>(); bool authed = false;
        for (string line; (line = reader.ReadLine()) != null;)
        {
            string cmd = line.Split(' ')[0].ToUpperInvariant(), arg = line.Length > cmd.Length ? line[(cmd.Length + 1)..] : "";
            switch (cmd)
            {
                case "EHLO": writer.WriteLine("250-127.0.0.1\r\n250-AUTH LOGIN PLAIN\r\n250 8BITMIME"); break;
                case "HELO": writer.WriteLine("250 127.0.0.1"); break;
                case "AUTH":
                    string[] a = arg.Split(' ');
                    string password;
                    if (a[0].ToUpperInvariant() == "PLAIN")
                    {
                        if (a.Length < 2) { writer.WriteLine("334 "); a = [a[0], reader.ReadLine()]; }
                        var parts = (B64(a[1]) ?? "").Split('\0');
                        (user, password) = parts.Length == 3 ? (parts[1], parts[2]) : (null, null);
                    }
                    else
                    {
                        // Every mechanism other than PLAIN takes this LOGIN path, and an initial
                        // response on the AUTH line is ignored, so the user name is always asked
                        // for; under RFC 4954 a server answers 504 to a mechanism it does not
                        // support and may take the initial response sent with the command.
                        writer.WriteLine("334 VXNlcm5hbWU6");
                        user = B64(reader.ReadLine());
                        writer.WriteLine("334 UGFzc3dvcmQ6");
                        password = B64(reader.ReadLine());
                    }
                    authed = user != null && Known(user, password);
                    writer.WriteLine(authed ? "235 2.7.0 Authentication successful" : "535 5.7.8 Authentication credentials invalid");
                    break;
                case "MAIL":
                    if (!authed) { writer.WriteLine("530 5.7.0 Authentication required"); break; }
                    from = Address(arg); to.Clear(); writer.WriteLine("250 OK"); break;
                case "RCPT":
                    if (from == null) { writer.WriteLine("503 5.5.1 MAIL first"); break; }
                    string rcpt = Address(arg);
                    if (!rcpt.Contains('@')) { writer.WriteLine("550 5.1.3 Bad recipient address"); break; }
                    to.Add(rcpt); writer.WriteLine("250 OK"); break;
                case "DATA":
                    if (to.Count == 0) { writer.WriteLine("554 5.5.1 No valid recipients"); break; }
                    writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                    var message = new StringBuilder();
                    for (string l; (l = reader.ReadLine()) != null && l != ".";) message.Append(l.StartsWith("..") ? l[1..] : l).Append("\r\n");
                    string file = Path.Combine(folder, $"{DateTime.Now:yyyyMMddHHmmssfff}-{Interlocked.Increment(ref count)}.eml");
                    File.WriteAllText(file, $"X-Envelope-User: {user}\r\nX-Envelope-From: {from}\r\nX-Envelope-To: {string.Join(", ", to)}\r\n{message}");
                    Console.WriteLine($"smtp: kept {file}");
                    writer.WriteLine($"250 OK queued as {Path.GetFileNameWithoutExtension(file)}");
                    from = null; to.Clear(); break;
                case "RSET": from = null; to.Clear(); writer.WriteLine("250 OK"); break;
                case "NOOP": writer.WriteLine("250 OK"); break;
                case "QUIT": writer.WriteLine("221 Bye"); return;
                default: writer.WriteLine("502 5.5.2 Command not implemented"); break;
            }
        }
    }

    static string Address(string arg)
    {
        int i = arg.IndexOf('<'), j = arg.IndexOf('>');
        return i >= 0 && j > i ? arg[(i + 1)..j] : arg[(arg.IndexOf(':') + 1)..].Trim();
    }
}
