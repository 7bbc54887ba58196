// Stand-in for the SMS gateway that ssSMS calls through the URL template in key data SCH_SMS_SmsUrl
// (GET ...?user=<<cUserID>>&pass=<<cPassword>>&to=<<cPhoneNumber>>&msg=<<cMessage>>&dlt=<<cDltContentId>>):
// checks the account against data/sms-users.txt and the number (91 + 10 digits), records each
// message as a line "id|time|to|dlt|message" in $SERVICES_DIR/sms/sent.txt and answers
// "SUCCESS|<id>|<number>" or "ERROR|<reason>".
using System.Net;
using System.Text.RegularExpressions;

namespace ServicesStandIn;

static class Sms
{
    static readonly object gate = new();

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        var q = req.QueryString;
        if (!Program.Records("sms-users.txt").Any(r => r[0] == q["user"] && r.Length > 1 && r[1] == q["pass"]))
            return (200, "text/plain", "ERROR|invalid user or password");
        string to = q["to"] ?? "", msg = q["msg"] ?? "";
        if (!Regex.IsMatch(to, "^91[6-9][0-9]{9}$")) return (200, "text/plain", "ERROR|invalid mobile number " + to);
        if (msg.Trim() == "") return (200, "text/plain", "ERROR|empty message");
        string folder = Path.Combine(Program.KeepDir, "sms"), file = Path.Combine(folder, "sent.txt");
        lock (gate)
        {
            Directory.CreateDirectory(folder);
            int id = File.Exists(file) ? File.ReadAllLines(file).Length + 1 : 1;
            File.AppendAllText(file, $"{id}|{DateTime.Now:yyyy-MM-dd HH:mm:ss}|{to}|{q["dlt"]}|{msg}\n");
            return (200, "text/plain", $"SUCCESS|{id}|{to}");
        }
    }
}
