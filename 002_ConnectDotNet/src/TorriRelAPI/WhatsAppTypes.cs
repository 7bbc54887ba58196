/*
 * The parts of a WhatsappMessage (text, media, contacts, location) and one file of a
 * ShareProReportAPI reply, with the members their callers use.
 */
namespace Connect_DotNet.TorriRelAPI
{
    public class WhatsAppText
    {
        public string body { get; set; } = "";
        public bool preview_url { get; set; } = true;
    }

    public class WhatsAppMedia
    {
        public string link { get; set; } = "";
        public string caption { get; set; } = "";
        public string filename { get; set; } = "";
        public string id { get; set; } = "";
        public string filecontent { get; set; } = "";
    }

    public class WhatsAppContacts
    {
    }

    public class WhatsAppLocation
    {
    }

    public class ShareProReportFile
    {
        public string filedata { get; set; } = "";
        public string filename { get; set; } = "";
        public string message { get; set; } = "";
        public string weblink { get; set; } = "";
        public bool success { get; set; }
    }
}
