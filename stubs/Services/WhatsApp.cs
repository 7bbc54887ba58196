// Stand-in for Meta's WhatsApp Cloud (Graph) API send-message call, POST /v20.0/<phone number id>/messages
// (WhatsappMessage.SendMessage, CommonFunctions.sendLinkInWhatsApp; base URL from key data
// WHATSAPP_GRAPH_URL in place of https://graph.facebook.com): checks the phone number id and the
// Bearer token against data/whatsapp-accounts.txt, the body (messaging_product whatsapp, "to",
// a known type), records each message as a line "id|time|phone number id|to|type|body JSON" in
// $SERVICES_DIR/whatsapp/sent.txt and answers {"messaging_product","contacts","messages":[{"id",
// "message_status":"accepted"}]} or a Graph error. Media upload, POST /v20.0/<phone number id>/media
// (WhatsappMessage.UploadMedia; multipart messaging_product=whatsapp and file): keeps the file as
// $SERVICES_DIR/whatsapp/media/<media id> and answers {"id"}; a message naming a media id must name a kept one,
// a button message needs its buttons.
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ServicesStandIn;

static class WhatsApp
{
    static readonly object gate = new();

    static (int, string, string) Error(int status, int code, string message) =>
        (status, "application/json", new JsonObject { ["error"] = new JsonObject { ["message"] = message, ["type"] = "OAuthException", ["code"] = code } }.ToJsonString());

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        var m = Regex.Match(req.Url.AbsolutePath, "^/v[0-9.]+/([^/]+)/(messages|media)$");
        if (!m.Success || req.HttpMethod != "POST") return Error(400, 100, "Unsupported request");
        string auth = req.Headers["Authorization"] ?? "", phoneId = m.Groups[1].Value;
        if (!Program.Records("whatsapp-accounts.txt").Any(r => r[0] == phoneId && r.Length > 1 && auth == "Bearer " + r[1]))
            return Error(401, 190, "Invalid OAuth access token or phone number id");
        if (m.Groups[2].Value == "media") return Media(req);
        string text = new StreamReader(req.InputStream).ReadToEnd();
        JsonObject body;
        try { body = JsonNode.Parse(text, documentOptions: new System.Text.Json.JsonDocumentOptions { AllowTrailingCommas = true }).AsObject(); } // Graph takes the trailing commas the media components leave
        catch { return Error(400, 100, "Invalid JSON body"); }
        string to = (string)body["to"] ?? "", type = (string)body["type"] ?? "text";
        if ((string)body["messaging_product"] != "whatsapp") return Error(400, 100, "messaging_product must be whatsapp");
        if (!Regex.IsMatch(to, "^\\+?[1-9][0-9]{9,14}$")) return Error(400, 131030, "Recipient phone number not valid: " + to);
        if (body[type] == null) return Error(400, 100, "The parameter " + type + " is required");
        if (type == "interactive" && (string)body[type]["type"] == "button" && (body[type]["action"]?["buttons"] as JsonArray)?.Count is null or 0)
            return Error(400, 131009, "Parameter value is not valid: interactive.action.buttons is required");
        if (body[type]["id"] is JsonNode mediaId && !File.Exists(Path.Combine(Program.KeepDir, "whatsapp", "media", (string)mediaId)))
            return Error(400, 131053, "Media upload error: unknown media id " + mediaId);
        string folder = Path.Combine(Program.KeepDir, "whatsapp"), file = Path.Combine(folder, "sent.txt");
        lock (gate)
        {
            Directory.CreateDirectory(folder);
            string id = "wamid." + Guid.NewGuid().ToString("N");
            File.AppendAllText(file, $"{id}|{DateTime.Now:yyyy-MM-dd HH:mm:ss}|{phoneId}|{to}|{type}|{body.ToJsonString()}\n");
            return (200, "application/json", new JsonObject
            {
                ["messaging_product"] = "whatsapp",
                ["contacts"] = new JsonArray(new JsonObject { ["input"] = to, ["wa_id"] = to.TrimStart('+') }),
                ["messages"] = new JsonArray(new JsonObject { ["id"] = id, ["message_status"] = "accepted" }),
            }.ToJsonString());
        }
    }

    /// <summary>The multipart upload: its "file" part kept under a new media id.</summary>
    static (int, string, string) Media(HttpListenerRequest req)
    {
        var boundary = Regex.Match(req.ContentType ?? "", "boundary=\"?([^\";]+)");
        if (!boundary.Success) return Error(400, 100, "multipart/form-data body expected");
        var ms = new MemoryStream();
        req.InputStream.CopyTo(ms);
        var parts = System.Text.Encoding.Latin1.GetString(ms.ToArray()).Split("--" + boundary.Groups[1].Value)
            .Select(p => p.Split("\r\n\r\n", 2)).Where(p => p.Length == 2).ToList();
        string Part(string name) => parts.Where(p => Regex.IsMatch(p[0], "name=\"?" + name + "\"?(;|\r|$)")).Select(p => p[1][..^2]).FirstOrDefault();
        if (Part("messaging_product") != "whatsapp") return Error(400, 100, "messaging_product must be whatsapp");
        string file = Part("file");
        if (string.IsNullOrEmpty(file)) return Error(400, 100, "The parameter file is required");
        string id = Random.Shared.NextInt64(1_000_000_000_000_000, 9_999_999_999_999_999).ToString(), folder = Path.Combine(Program.KeepDir, "whatsapp", "media");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, id), System.Text.Encoding.Latin1.GetBytes(file));
        return (200, "application/json", new JsonObject { ["id"] = id }.ToJsonString());
    }
}
