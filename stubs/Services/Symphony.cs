// Stand-in for Symphony's silent-login token check (Symphony/BOSilentLogin, POST <API_SYMPHONY_SILENT_VERIFY_URL>
// with JSON {UserId, Token} and header Authorization: <token>): a token of data/symphony-tokens.txt for that user
// answers {"type":"success","description":"Valid Token Provided"}, any other {"type":"error",...}.
using System.Net;
using System.Text.Json;

namespace ServicesStandIn;

static class Symphony
{
    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        string user = "", token = "";
        try
        {
            using var doc = JsonDocument.Parse(new StreamReader(req.InputStream).ReadToEnd());
            user = doc.RootElement.GetProperty("UserId").GetString() ?? "";
            token = doc.RootElement.GetProperty("Token").GetString() ?? "";
        }
        catch (Exception) { return (400, "application/json", "{\"type\":\"error\",\"description\":\"Invalid request\"}"); }
        bool valid = req.Headers["Authorization"] == token && Program.Records("symphony-tokens.txt").Any(r => r[0] == user && r.Length > 1 && r[1] == token);
        return valid ? (200, "application/json", "{\"type\":\"success\",\"description\":\"Valid Token Provided\",\"result\":{\"userID\":" + JsonSerializer.Serialize(user) + "}}")
                     : (200, "application/json", "{\"type\":\"error\",\"description\":\"Invalid Token\"}");
    }
}
