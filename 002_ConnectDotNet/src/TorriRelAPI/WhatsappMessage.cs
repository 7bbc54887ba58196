/*
 * Builds a WhatsApp Cloud API message as hand-assembled JSON text and posts it to the Graph API
 * messages endpoint, recording the HTTP status, raw response, message id and status on the
 * instance. Callers set public properties such as type, to, template, text and media, queue
 * header, body, footer, list rows and buttons through the add methods, and then call SendMessage.
 * SendMessage validates type and recipient and calls getComponents, which picks the template,
 * text, interactive or media builder by type. The add methods and builders report problems through
 * setErrorMsg, which raises the shared sendingError flag, and SendMessage returns the error text
 * instead of posting while that flag is set. Media given only as base64 content plus a filename is
 * uploaded first through UploadMedia, and the id it returns is used in the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using System.Web.UI;
using System.Net.Mail;

namespace Connect_DotNet.TorriRelAPI
{
    /// <summary>
    /// Instances are stateful builders: the add methods only append to private lists, and the lists
    /// are read when SendMessage runs the builders, so every add call must come before SendMessage.
    /// </summary>
    public class WhatsappMessage
    {
        //FileTypes Audio Message
        public const string fileTypeAudioAac = "audio/aac";                // sampling rate ( 8–48 kHz) Bit rate (8–192 kbps) Mono and stereo supported.
        /// <summary>
        /// These MIME strings are the values GetMimeType returns for the matching file extensions
        /// when UploadMedia is given no explicit content type.
        /// </summary>
        public const string fileTypeAudioMp4 = "audio/mp4";                // sampling rate ( 8–48 kHz) Bit rate (8–192 kbps) Mono and stereo supported.
        public const string fileTypeAudioMpeg = "audio/mpeg";              // sampling rate ( 8–48 kHz) Bit rate (8–320 kbps) Mono and stereo supported.
        public const string fileTypeAudioAmr = "audio/amr";                // sampling rate ( 8 kHz) Bit rate(12.2 kbps)   mono.
        public const string fileTypeAudioOgg = "audio/ogg";                // nust be OPUS codecs(OGG container) Bit rate(12.2 kbps)   
        public const string fileTypeAudioOpus = "audio/oggaudio/opus";     // nust be OPUS codecs(OGG container) Bit rate(12.2 kbps)  
        //FileTypes Document Message
        public const string fileTypeDocumentMSPowerpoint = "application/vnd.ms-powerpoint";    // .ppt powerpoint
        public const string fileTypeDocumentMSword = "application/msword";                     // .doc word
        public const string fileTypeDocumentOpenxmlWord = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";     //.docx word
        public const string fileTypeDocumentOpenxmlPresentation = "application/vnd.openxmlformats-officedocument.presentationml.presentation"; //.pptx powerpoint
        public const string fileTypeDocumentOpenxmlSheet = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";                //.xlsx excel sheet
        public const string fileTypeDocumentPDF = "application/pdf";   // pdf
        public const string fileTypeDocumentText = "text/plain";        // .txt text
        public const string fileTypeDocumentMSExcel = "application/vnd.ms-excel";   //.xls excel sheet

        //FileTypes Image Message
        public const string fileTypeImageJpeg = "image/jpeg";       //jpeg
        public const string fileTypeImagePng = "image/png";         //png has a transparency layer
        public const string fileTypeImageWebp = "image/webp";       //webp
        //FileTypes Video Message
        public const string fileTypeVideoMp4 = "video/mp4";         //  H.264 video codec and AAC audio codec.
        public const string fileTypeVideo3gpp = "video/3gpp";       //  H.264 video codec and AAC audio codec.

        /// <summary>
        /// SendMessage writes the literal "individual" into recipient_type rather than reading this
        /// constant.
        /// </summary>
        public const string recipientTypeIndividual = "individual";

        public const string typeText = "text";
        public const string typeReaction = "reaction";
        public const string typeImage = "image";
        public const string typeAudio = "audio";
        public const string typeDocument = "document";
        public const string typeSticker = "sticker";
        public const string typeVideo = "video";
        public const string typeContacts = "contacts";
        public const string typeLocation = "location";
        public const string typeTemplate = "template";

        /// <summary>
        /// Same text as typeInteractiveReplyButtons; getInteractiveAction compares type against the
        /// literal "button", so both constants select the reply-button action.
        /// </summary>
        public const string typeButton = "button";  

        public const string typeInteractive = "interactive";
        //interactive types
        public const string typeInteractiveReplyButtons = "button";
        public const string typeInteractiveList = "list";
        public const string typeInteractiveCallToActionUrlButton = "cta_url";
        public const string typeInteractiveProduct = "product";
        public const string typeInteractiveProductList = "product_list";
        public const string typeInteractiveCatalogMessage = "catalog_message";
        //ReplyButtons types
        public const string typeReplyButton = "reply";
        /// <summary>
        /// addButton rejects this type with an empty value; getTemplateMessagingButtons sends the
        /// value as a coupon_code parameter.
        /// </summary>
        public const string subTypeCopyCodeButton = "copy_code";
        public const string typeCouponCodeButton = "coupon_code";
        public const string subTypeQuickReplyButton = "quick_reply";     
        public const string typePayloadButton = "payload";
        /// <summary>
        /// A url button needs a non-empty value, which getTemplateMessagingButtons sends as the
        /// text parameter of the template's url button.
        /// </summary>
        public const string subTypeUrlButton = "url";
        //menu types
        public const string subTypeCATALOGButton = "CATALOG";
        //action 
        public const string typeActionButton = "action";

        /// <summary>
        /// Default for languageCode; only getTemplateComponent reads the language code.
        /// </summary>
        public const string languageEnUS = "en_US";
        public const string languageEn = "en";

        /// <summary>
        /// When set before SendMessage it is posted verbatim and every builder is skipped;
        /// otherwise SendMessage stores the built JSON here, so a second SendMessage call on the
        /// same instance posts the same body again.
        /// </summary>
        public string reqJsonString { get; set; }
        public string type { get; set; }
        public string to { get; set; }
        public string template { get; set; }
        /// <summary>
        /// getTemplateComponent rejects an empty value, so clearing this makes template sends fail
        /// before any request is made.
        /// </summary>
        public string languageCode { get; set; } = WhatsappMessage.languageEnUS;

        /// <summary>
        /// Holds the response status after a post, or the code passed to setErrorMsg (BadRequest
        /// for validation, ServiceUnavailable for exceptions).
        /// </summary>
        public System.Net.HttpStatusCode resultStatus { get; private set; }

        public System.Net.Http.HttpResponseMessage result { get; private set; }

        /// <summary>
        /// Text of the button that opens the list; written into action.button by getListActions
        /// without checks.
        /// </summary>
        public string listButtonText { get; set; }
        public string listTitle { get; set; }
        /// <summary>
        /// Raw JSON array of sections; when non-empty, getListActions uses it as-is and ignores
        /// sections and rows queued through the add methods.
        /// </summary>
        public string listSectionsJson { get; set; }
        /// <summary>
        /// Both CTA values are copied into the cta_url action without validation.
        /// </summary>
        public string ctaButtonText { get; set; }
        public string ctaButtonUrl { get; set; }
        public string replyingMsgId { get; set; } = "";    // when replying to specific message include that message ID here
        /// <summary>
        /// Set by every setErrorMsg call and cleared only after a completed post, so one failed add
        /// call blocks the later SendMessage build.
        /// </summary>
        public bool sendingError { get; private set; } = false;
        public string errorMsg { get; private set; } = "";
        /// <summary>
        /// These three are filled by SendMessage from key data and GraphUrl on each call.
        /// </summary>
        public string phoneNumberID { get; private set; } = "";
        public string authorization { get; private set; } = "";
        public string url { get; private set; } = "";
        /// <summary>
        /// When the response lists several messages, the loop in SendMessage leaves the id and
        /// status of the last one.
        /// </summary>
        public string messageId { get; private set; } = "";
        public string messageStatus { get; private set; } = "";
        /// <summary>
        /// text.body is sent for text messages and also overrides body and the queued body texts of
        /// interactive messages.
        /// </summary>
        public WhatsAppText text { get; set; } = new WhatsAppText();
        /// <summary>
        /// Read by getMediaComponent for every type that is not template, text or interactive.
        /// </summary>
        public WhatsAppMedia media { get; set; } = new WhatsAppMedia();
        public WhatsAppContacts contacts { get; set; } = new WhatsAppContacts();
        public WhatsAppLocation location { get; set; } = new WhatsAppLocation();
        /// <summary>
        /// header, body and footer take precedence over the queued lists; the interactive builders
        /// write the value they used back into these properties.
        /// </summary>
        public string body { get; set; } = "";
        public string header { get; set; } = "";
        public string footer { get; set; } = "";
        /// <summary>
        /// Accepted top-level types; SendMessage rejects any type found in neither array.
        /// </summary>
        string[] typesAll = new string[] { "text", "reaction", "image", "audio", "document", "sticker", "video", "contacts", "location", "template" };
        /// <summary>
        /// Interactive subtypes are passed as the top-level type; getComponents sends them to
        /// getInteractiveComponent, which writes the value into interactive.type.
        /// </summary>
        string[] typesInteractive = new string[] { "button", "list", "product", "product_list", "catalog_message", "cta_url" };
        //fields - ["list item id", "list item title", "description"]
        List<string[]> listActionListItems = new List<string[]>();   // ["list item id", "list item title", "description"]
        /// <summary>
        /// Each entry is a complete section fragment ending in a comma, ready to be concatenated
        /// inside a JSON array by getListActions.
        /// </summary>
        List<string> listSections = new List<string>();
        /// <summary>
        /// Only the first slots of the media header lists are read: image, audio and document store
        /// four values, video five, location four, so later add calls append values that
        /// getHeaderParameters never reaches.
        /// </summary>
        List<string> listHeaderText = new List<string>();
        List<string> listFooterText = new List<string>();
        List<string> listHeaderImage = new List<string>();
        List<string> listHeaderVideo = new List<string>();
        List<string> listHeaderAudio = new List<string>();
        List<string> listHeaderDocument = new List<string>();
        List<string> listHeaderLocation = new List<string>();
        /// <summary>
        /// Template messages send every entry as a body parameter; interactive messages use a
        /// single entry as the body text.
        /// </summary>
        List<string> listBody = new List<string>();
        //fields - [buttonType, value, title]
        List<string[]> listButtons = new List<string[]>();
        // SendApi Calls
        // https://developers.facebook.com/docs/whatsapp/on-premises/reference/messages/#messages-calls-2       
        /// <summary>The Graph API host: key data WHATSAPP_GRAPH_URL when set, else https://graph.facebook.com.</summary>
        public static string GraphUrl { get { string cUrl = garvaNor.ssFunctions.GetKeyData("WHATSAPP_GRAPH_URL").Trim(); return cUrl == "" ? "https://graph.facebook.com" : cUrl; } }
        /// <summary>
        /// Nothing is initialised here; all defaults come from the property and field initialisers.
        /// </summary>
        public WhatsappMessage()
        {

        }
        /// <summary>
        /// Equal when the normalised prefixes match, e.g. "Pay/Now" and "Pay Now" both become
        /// "PayNow"; a null argument throws NullReferenceException from Replace.
        /// </summary>
        public static bool matchFirstChars(string value1, string value2, int nChars = 20)
        {
            return (getFirstChars(value1, nChars) == getFirstChars(value2, nChars));
        }

        public static string getFirstChars(string input, int nChars = 20)
        {
            // Spaces, slashes and ampersands are removed before truncation, e.g. "Book a table for
            // tomorrow" becomes "Bookatablefortomorrow" (21 chars) and is cut to
            // "Bookatablefortomorro".
            input = input.Replace(" ", "");
            input = input.Replace("/", "");
            input = input.Replace("&", "");
            return input.Length > nChars ? input.Substring(0, nChars) : input;
        }
        /// <summary>
        /// please make sure that the id starts with alpha is only alphaNumeric [A-Za-z0-9]{22} & starts with alphabets (this condition applies to buttons too)
        /// </summary>
        /// <param name="title"></param>
        /// <param name="description"></param>
        public void addListItemId(string title, string description = "")
        {
            // The id is derived from the title, so two titles whose normalised first 20 characters
            // match get the same id.
            string id = getFirstChars(title, 20);
            addListItem(id, title, description);
        }
        public void addListItem(string id, string title, string description = "")
        {
            // Items are stored without checks; addListSection or getListActions validates or uses
            // them later.
            string[] itemDetails = new string[] { id, title, description };
            listActionListItems.Add(itemDetails);
        }
        public void addListSection(string title)
        {
            // The pending items are detached before validation, so they are consumed even when the
            // section is rejected and must be queued again.
            List<string[]> listItems = listActionListItems;
            listActionListItems = new List<string[]>();
            string sections = "";
            // A missing title records an error and keeps no section; the detached items are
            // dropped.
            if (string.IsNullOrEmpty(title))
            {
                setErrorMsg("List Section title is not provided!", HttpStatusCode.BadRequest);
            }
            else if (listItems == null)
            {
                setErrorMsg("List Section listItems is not provided!", HttpStatusCode.BadRequest);
            }
            else
            {
                foreach (string[] item in listItems)
                {
                    string id = item[0];
                    string _title = item[1];
                    string desc = item[2];
                    // The first item with an empty id or title stops the loop and no section is
                    // added, even if earlier items were valid.
                    if (string.IsNullOrEmpty(id))
                    {
                        setErrorMsg("List Item Id is not provided!", HttpStatusCode.BadRequest);
                        return;
                    }
                    else if (string.IsNullOrEmpty(_title))
                    {
                        setErrorMsg("List Item title is not provided!", HttpStatusCode.BadRequest);
                        return;
                    }
                    // Every row fragment ends with a comma so rows can be appended one after
                    // another.
                    sections += @" {
                                                ""id"": """ + id + @""",
                                                ""title"": """ + _title + @""",
                                                ""description"": """ + desc + @"""
                                            },";
                }
                if (!string.IsNullOrEmpty(sections))
                {
                    // The rows are wrapped in a section object that also ends with a comma for
                    // concatenation in getListActions.
                    sections = @"{
                                            ""title"": """ + title + @""",
                                            ""rows"": [
                                                " + sections + @"
                                            ]
                                        },";
                }
                // Only reached with no items queued since the last section, because each queued
                // item either adds a row or returns early.
                if (string.IsNullOrEmpty(sections))
                {
                    setErrorMsg("list Items is not provided!", HttpStatusCode.BadRequest);
                }
                else
                    listSections.Add(sections);
            }
        }
        /// <summary>
        /// Interactive messages use one text header; template messages send every queued text as a
        /// header parameter.
        /// </summary>
        public void addHeaderText(string text)
        {
            listHeaderText.Add(text);
        }

        public void addFooterText(string text)
        {
            listFooterText.Add(text);
        }

        public void addHeaderImage(string link, string id = "", string filename = "", string filecontent = "")
        {
            // Accepted when a link, an id, or both filename and filecontent are given; the four
            // slots are stored in the order getHeaderParameters reads them.
            if (string.IsNullOrEmpty(link) && string.IsNullOrEmpty(id) && (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(filecontent)))
            {
                setErrorMsg("header image link/id/filecontent/filename is not provided!", HttpStatusCode.BadRequest);
            }
            else
            {
                listHeaderImage.Add(link);
                listHeaderImage.Add(id);
                listHeaderImage.Add(filename);
                listHeaderImage.Add(filecontent);
            }
        }
        public void addHeaderVideo(string link, string caption, string id = "", string filename = "", string filecontent = "")
        {
            // Because && binds tighter than ||, this rejects an empty caption in every case, and
            // also rejects the call when link, id and filename are all empty.
            if (string.IsNullOrEmpty(link) && string.IsNullOrEmpty(id) && string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(caption))
            {
                setErrorMsg("header video link/id/filecontent/filename or caption is not provided!", HttpStatusCode.BadRequest);
            }
            else
            {
                // Slot order is link, caption, id, filename, filecontent, matching the indexes
                // read in getHeaderParameters.
                listHeaderVideo.Add(link);
                listHeaderVideo.Add(caption);
                listHeaderVideo.Add(id);
                listHeaderVideo.Add(filename);
                listHeaderVideo.Add(filecontent);
            }
        }
        public void addHeaderAudio(string link, string id = "", string filename = "", string filecontent = "")
        {
            // Same acceptance rule as addHeaderImage: a link, an id, or both filename and
            // filecontent.
            if (string.IsNullOrEmpty(link) && string.IsNullOrEmpty(id) && (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(filecontent)))
            {
                setErrorMsg("header audio link/id/filecontent/filename is not provided!", HttpStatusCode.BadRequest);
            }
            else
            {
                listHeaderAudio.Add(link);
                listHeaderAudio.Add(id);
                listHeaderAudio.Add(filename);
                listHeaderAudio.Add(filecontent);
            }

        }
        public void addHeaderDocument(string link, string filename = "", string id = "", string filecontent = "")
        {
            // Parameters come in the order link, filename, id, and are stored in that order, which
            // differs from the image and audio slots.
            if (string.IsNullOrEmpty(link) && string.IsNullOrEmpty(id) && (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(filecontent)))
            {
                setErrorMsg("header document link/id/filecontent/filename is not provided!", HttpStatusCode.BadRequest);
            }
            else
            {
                listHeaderDocument.Add(link);
                listHeaderDocument.Add(filename);
                listHeaderDocument.Add(id);
                listHeaderDocument.Add(filecontent);
            }
        }
        public void addHeaderLocation(string latitude, string longitude, string name, string address)
        {
            // All four location values are required; the first missing group records an error and
            // nothing is stored.
            if (string.IsNullOrEmpty(latitude) || string.IsNullOrEmpty(longitude))
            {
                setErrorMsg("header location latitude or longitude is not provided!", HttpStatusCode.BadRequest);
            }
            else if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(address))
            {
                setErrorMsg("header location name or address is not provided!", HttpStatusCode.BadRequest);
            }
            else
            {
                listHeaderLocation.Add(latitude);
                listHeaderLocation.Add(longitude);
                listHeaderLocation.Add(name);
                listHeaderLocation.Add(address);
            }
        }
        public void addBodyText(string text)
        {
            // Texts are queued without checks; templates send them as parameters in the order
            // added.
            listBody.Add(text);
        }
        /// <summary>
        /// please make sure that the id starts with alpha is only alphaNumeric [A-Za-z0-9]{22} & starts with alphabets
        /// </summary>
        /// <param name="title"></param>
        public void addReplyButton(string title, string value = "")
        {
            // With no explicit id the title is normalised into one, e.g. "Yes, please" gives the
            // id "Yes,please".
            if (string.IsNullOrEmpty(value))
                value = getFirstChars(title, 20);
            addButton(WhatsappMessage.typeReplyButton, value, title);
        }
        public void addButton(string type, string value, string title = "")
        {
            // Only url, copy_code and reply buttons are checked; any other type string is stored
            // as given.
            if (type == WhatsappMessage.subTypeUrlButton && string.IsNullOrEmpty(value))
            {
                setErrorMsg("Button url endpoint is not provided!", HttpStatusCode.BadRequest);
            }
            else if (type == WhatsappMessage.subTypeCopyCodeButton && string.IsNullOrEmpty(value))
            {
                setErrorMsg("Button copy_code code is not provided!", HttpStatusCode.BadRequest);
            }
            else if (type == WhatsappMessage.typeReplyButton && (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(title)))
            {
                setErrorMsg("Button title or id is not provided!", HttpStatusCode.BadRequest);
            }
            else
            {
                // Buttons of every type share listButtons, so their position in the list decides
                // the index of template buttons.
                string[] buttonDetails = new string[] { type, value, title };
                listButtons.Add(buttonDetails);
            }
        }
        private static string GetMimeType(string extension)
        {
            // The map is built on each call and compares keys case-insensitively, so ".MP4" maps
            // to video/mp4.
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
            {
                { ".pdf", WhatsappMessage.fileTypeDocumentPDF },
                { ".jpg", WhatsappMessage.fileTypeImageJpeg },
                { ".jpeg", WhatsappMessage.fileTypeImageJpeg },
                { ".png", WhatsappMessage.fileTypeImagePng },
                { ".gif", "image/gif" },
                { ".html", "text/html" },
                { ".txt", WhatsappMessage.fileTypeDocumentText },
                { ".csv", "text/csv" },
                { ".json", "application/json" },
                { ".xml", "application/xml" },
                { ".ppt", WhatsappMessage.fileTypeDocumentMSPowerpoint },
                { ".pptx", WhatsappMessage.fileTypeDocumentOpenxmlPresentation },
                { ".doc", WhatsappMessage.fileTypeDocumentMSword },
                { ".docx", WhatsappMessage.fileTypeDocumentOpenxmlWord },
                { ".xls", WhatsappMessage.fileTypeDocumentMSExcel },
                { ".xlsx", WhatsappMessage.fileTypeDocumentOpenxmlSheet },
                { ".zip", "application/zip" },
                { ".aac", WhatsappMessage.fileTypeAudioAac },
                { ".mpeg", WhatsappMessage.fileTypeAudioMpeg },
                { ".amr", WhatsappMessage.fileTypeAudioAmr },
                { ".ogg", WhatsappMessage.fileTypeAudioOgg },
                { ".opus", WhatsappMessage.fileTypeAudioOpus },
                { ".3gpp", WhatsappMessage.fileTypeVideo3gpp },
                { ".mp4", WhatsappMessage.fileTypeVideoMp4 }
            };

            // Unknown extensions, including an empty one, fall back to application/octet-stream,
            // e.g. ".mov" or a filename without an extension.
            return map.ContainsKey(extension) ? map[extension] : "application/octet-stream";
        }
        /// <summary>
        /// Uploads base64 file data through the Graph media endpoint and returns the media id; any
        /// exception, such as bad base64 or an unparsable content type, is swallowed and "" is
        /// returned.
        /// </summary>
        public static string UploadMedia(string filedata, string filename, string fileContentType = "")
        {
            string fileId = "";
            try
            {
                // An explicit content type skips the extension lookup; otherwise a null filename
                // makes ToLowerInvariant throw, which also yields "".
                if (string.IsNullOrEmpty(fileContentType))
                {
                    // Determine MIME type based on file extension
                    string extension = System.IO.Path.GetExtension(filename).ToLowerInvariant();
                    fileContentType = GetMimeType(extension);
                }

                // The static method reads the phone number id and access token itself, because it
                // has no instance state to draw on.
                var cPhoneNumberID = garvaNor.ssFunctions.GetKeyData("WHATSAPP_PHONE_NUMBER_ID").Trim();
                var cAuthorization = "Bearer " + garvaNor.ssFunctions.GetKeyData("WHATSAPP_ACCESSTOKEN").Trim();

                // filedata must be plain base64; Convert.FromBase64String throws FormatException
                // otherwise, and the catch turns that into "".
                byte[] fileBytes = Convert.FromBase64String(filedata);
                // Create content for upload
                var fileContent = new ByteArrayContent(fileBytes);
                // MediaTypeHeaderValue.Parse throws on a malformed type string, which also ends in
                // the empty return.
                fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(fileContentType);

                // Create multipart form-data
                var content = new MultipartFormDataContent();
                // The media endpoint expects both the messaging_product field and the file part in
                // one multipart body.
                content.Add(new StringContent("whatsapp"), "messaging_product");
                content.Add(fileContent, "file", filename);

                // ServicePointManager settings apply to the whole process, so forcing TLS 1.2 here
                // affects every later connection made through it.
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                // Call WhatsApp Cloud API to upload media
                var httpClient = new HttpClient();
                // The bearer token goes on the client's default headers, so it is sent with this
                // one request.
                httpClient.DefaultRequestHeaders.Add("Authorization", cAuthorization);
                var apiUrl = WhatsappMessage.GraphUrl + "/v20.0/" + cPhoneNumberID + "/media";
                // .Result blocks the calling thread until the upload and the body read finish.
                var response = httpClient.PostAsync(apiUrl, content).Result;
                var result = response.Content.ReadAsStringAsync().Result;

                // Parse response
                dynamic jsonData = Newtonsoft.Json.JsonConvert.DeserializeObject(result);
                // An error response carries no id member, so the method returns "" just as it does
                // on an exception.
                if ((jsonData != null) && (jsonData.id != null))
                {
                    fileId = CommonFunctions.JsonToString(jsonData.id);
                }
            }
            catch (Exception)
            { }
            return fileId; // Empty string if upload fails
        }

        /// <summary>
        /// Returns the raw response body after a post, or an error message; callers tell the
        /// outcomes apart with sendingError, resultStatus and errorMsg.
        /// </summary>
        public string SendMessage()
        {
            try
            {
                // Credentials are read again on every call, so changed key data takes effect on
                // the next send.
                this.phoneNumberID = garvaNor.ssFunctions.GetKeyData("WHATSAPP_PHONE_NUMBER_ID").Trim();
                this.authorization = "Bearer " + garvaNor.ssFunctions.GetKeyData("WHATSAPP_ACCESSTOKEN").Trim();

                // Building runs only when no JSON was supplied or produced by an earlier call.
                if (string.IsNullOrEmpty(reqJsonString))
                {
                    // The context block is added only when a message id to reply to is set.
                    bool includeMsgID = !string.IsNullOrEmpty(replyingMsgId);
                    
                    if (string.IsNullOrEmpty(this.type))
                    {
                        return setErrorMsg("type not provided!!", HttpStatusCode.BadRequest);
                    }
                    else if (!typesAll.Contains(this.type) && !typesInteractive.Contains(this.type))
                    {
                        var supportedTypes = string.Join(",", typesAll) + "," + string.Join(",", typesInteractive);
                        return setErrorMsg("please provide valid type! - [" + supportedTypes + "]", HttpStatusCode.BadRequest);
                    }
                    else if (string.IsNullOrEmpty(this.to))
                    {
                        return setErrorMsg("to is not provided!", HttpStatusCode.BadRequest);
                    }
                    else
                    {
                        // Built on every path, but only inserted into the request when
                        // includeMsgID is true.
                        string replyIdComponent = @"
                                            ""context"": {
                                                ""message_id"": " + replyingMsgId + @"
                                            },";

                        // Builders may call setErrorMsg and return its message as a fragment; the
                        // flag check below keeps that text from being posted.
                        var components = getComponents();
                        // Also catches errors recorded earlier by the add methods, because the
                        // flag stays set until a post completes; the JSON-wrapped errorMsg is
                        // returned here, not the plain text.
                        if (this.sendingError)
                            return errorMsg;

                        // components supplies the "type" member and its payload, so its text must
                        // fit between the "to" member and the closing brace.
                        this.reqJsonString = @"
                                    {
                                        ""messaging_product"": ""whatsapp"",
                                        ""recipient_type"": ""individual"",
                                        " + (includeMsgID ? replyIdComponent : "") + @"
                                        ""to"": """ + this.to + @""",
                                        " + components + @"
                                    }";
                    }
                }
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                var client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Add("Authorization", this.authorization);

                // A supplied reqJsonString goes through here unchanged, so its JSON is not checked
                // before posting.
                var data = new System.Net.Http.StringContent(this.reqJsonString, Encoding.UTF8, "application/json");

                this.url = WhatsappMessage.GraphUrl + "/v20.0/" + this.phoneNumberID + "/messages";
                // .Result blocks until the response arrives; network failures surface as
                // exceptions and reach the catch below.
                var response = client.PostAsync(this.url, data).Result;
                this.result = response;

                // The status is stored before parsing, so a non-success HTTP reply still returns
                // its body, with sendingError cleared below.
                this.resultStatus = response.StatusCode;
                var requestResult = response.Content.ReadAsStringAsync().Result;

                // An empty or non-object body makes jsonData null or makes member access fail,
                // which throws and is reported as ServiceUnavailable.
                dynamic jsonData = Newtonsoft.Json.JsonConvert.DeserializeObject(requestResult);
                if (jsonData.messages != null)
                {
                    // Each element overwrites messageId and messageStatus, so the last listed
                    // message wins.
                    foreach (var id in jsonData.messages) //id = { id= abcd , message_status = "accepted"}
                    {
                        messageId = CommonFunctions.JsonToString(id.id);
                        messageStatus = CommonFunctions.JsonToString(id.message_status);
                    }
                }
                // Clearing the flag lets later calls on the same instance proceed after an earlier
                // failure.
                this.sendingError = false;
                return requestResult;
            }
            catch( Exception ex)
            {
                // The exception text, including inner exceptions, becomes the error, and
                // resultStatus is set to ServiceUnavailable even when an HTTP status was already
                // stored.
                return setErrorMsg(CommonFunctions.getErrorWithInnerException(ex), HttpStatusCode.ServiceUnavailable);
            }
        }
        /// <summary>
        /// Stores a JSON-wrapped error in errorMsg, sets the flag and status, and returns the plain
        /// message, e.g. "to is not provided!" is returned as-is while errorMsg holds
        /// {"error":{"message":"to is not provided!"}}.
        /// </summary>
        string setErrorMsg(string cErrorMsg, HttpStatusCode httpStatusCode = HttpStatusCode.BadRequest)
        {
            this.errorMsg = @"{
                                ""error"": {
                                    ""message"": """ + cErrorMsg + @"""
		                            }
                            }";
            this.sendingError = true;
            this.resultStatus = httpStatusCode;
            return cErrorMsg;
        }

        /// <summary>
        /// Template and text have their own builders and interactive subtypes share one; every
        /// other accepted type goes to getMediaComponent with the media property's fields.
        /// </summary>
        string getComponents()
        {
            if (this.type == WhatsappMessage.typeTemplate)
            {
                return getTemplateComponent();
            }
            else if (this.type == WhatsappMessage.typeText)
            {
                return getTextComponent(this.text.body, this.text.preview_url);
            }
            else if (typesInteractive.Contains(this.type))
            {
                return getInteractiveComponent();
            }
            else
            {
                return getMediaComponent(this.type, this.media.link, this.media.caption, this.media.filename, this.media.id, this.media.filecontent);
            }
        }
        /// <summary>
        /// setup preview_url to need to click on message to show url 
        /// </summary>
        /// <param name="preview_url"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        string getTextComponent(string body, bool preview_url = true)
        {
            // The fragment starts at the "type" member with no braces because SendMessage places
            // it inside the top-level object; preview_url is written as a bare JSON boolean.
            return @"
                    ""type"": ""text"", 
                    ""text"": {
                                ""preview_url"": " + (preview_url ? "true" : "false") + @",
                                ""body"": """ + body + @"""
                            }";
        }

        /// <summary>
        /// Produces one text parameter object ending in a comma; a null text concatenates as an
        /// empty value.
        /// </summary>
        string getTextInComponent(string text)
        {
            return @"{
                            ""type"": ""text"",
                            ""text"": """ + Convert.ToString(text) + @"""
                        },";
        }
        /// <summary>
        /// The fragment pairs the reacted-to message id with an emoji, in the same brace-less shape
        /// as the other top-level components.
        /// </summary>
        string getReactionComponent(string message_id, string emoji)
        {
            return @"
                    ""type"": ""reaction"",
                    ""reaction"": {
                        ""message_id"": """ + message_id + @""",
                        ""emoji"": """ + emoji + @"""
                    }";
        }
        /// <summary>
        /// supported types - image, audio,video,document
        /// </summary>
        /// <param name="mediaType"></param>
        /// <param name="link"></param>
        /// <param name="caption"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        string getMediaComponent(string mediaType, string link, string caption = "", string filename = "", string id = "", string filecontent = "")
        {
            // Only when there is neither a link nor an id but both content and filename is the
            // file uploaded; a failed upload leaves id "" and that empty id is sent.
            if (string.IsNullOrEmpty(link)  && string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(filecontent) && !string.IsNullOrEmpty(filename) )
                id = UploadMedia(filecontent, filename);

            // A link takes priority over an id when both are given.
            string idOrLink = !string.IsNullOrEmpty(link) ? (@" ""link"": """ + link + @"""") : (@" ""id"": """ + id + @"""");
            string captionComponent = string.IsNullOrEmpty(caption) ? "" : @",""caption"": """ + caption + @"""";
            // The filename is sent only for documents; images, audio and video never carry it.
            string fileNameComponent = string.IsNullOrEmpty(filename) || mediaType != WhatsappMessage.typeDocument ? "" : @",""filename"": """ + filename + @"""";

            // The media object is keyed by its own type name, e.g. "image": {...}, and ends with a
            // comma so header callers can concatenate or wrap it.
            return
            @"
                        ""type"": """ + mediaType + @""",
                        """ + mediaType + @""": {
                            " + idOrLink + @"
                            " + captionComponent + @"   
                            " + fileNameComponent + @"
                        },";
        }

        /// <summary>
        /// Builds a brace-less location fragment with every value written as a JSON string; header
        /// use wraps it through addJsonUpperBracket.
        /// </summary>
        string getLocationComponent(string latitude, string longitude, string name, string address)
        {
            return @"
                    ""type"": ""location"",
                    ""location"": {
                            ""latitude"": """ + latitude + @""",
                            ""longitude"": """ + longitude + @""",
                            ""name"": """ + name + @""",
                            ""address"": """ + address + @""",
                        },";
        }
        //https://developers.facebook.com/docs/whatsapp/on-premises/reference/messages/#template-object; https://developers.facebook.com/docs/whatsapp/on-premises/reference/messages/
        string getTemplateComponent()
        {
            // Name and language are required; the components array is made of the header, body and
            // button parts built from the shared lists.
            if (string.IsNullOrEmpty(this.template))
            {
                return setErrorMsg("template not provided!!", HttpStatusCode.BadRequest);
            }
            else if (string.IsNullOrEmpty(this.languageCode))
            {
                return setErrorMsg("languageCode not provided!!", HttpStatusCode.BadRequest);
            }
            else
            {
                var templateMessagingComponents = getTemplateMessagingComponents();
                var component = @" ""type"": ""template"",
                                            ""template"": {
                                                ""name"": """ + this.template + @""",
                                                ""language"": {
                                                    ""code"": """ + this.languageCode + @"""
                                                },
                                                ""components"": [
                                                    " + templateMessagingComponents + @"
                                                ]
                                            }";

                return component;
            }
        }
        string getInteractiveComponent()
        {
            // Parts come in the order header, body, footer, action; each of the first three
            // carries its own trailing comma, or is empty when not set.
            string component = @" ""type"": ""interactive"",
                                            ""interactive"": {
                                                ""type"": """ + this.type + @""",
                                                " + getInteractiveHeader() + @"
                                                " + getInteractiveBody() + @"
                                                " + getInteractiveFooter() + @"
                                                " + getInteractiveAction() + @"
                                            }";
            return component;
        }
        private string getInteractiveAction()
        {
            // Only reply-button, list and cta_url subtypes get an action; product, product_list
            // and catalog_message get none from this method.
            if (type == "button") return getReplyButtons();
            else if (type == typeInteractiveList) return getListActions();
            else if (type == typeInteractiveCallToActionUrlButton) return getCallToActionUrlButton();
            else
                return "";
        }
        private string getCallToActionUrlButton()
        {
            //https://developers.facebook.com/docs/whatsapp/cloud-api/reference/messages#cta-url-button-messages
            string actions = @"""action"": {
                                              ""name"": ""cta_url"",
                                              ""parameters"": {
                                                ""display_text"": """ + this.ctaButtonText + @""",
                                                ""url"": """ + this.ctaButtonUrl + @"""
                                              }
                                            }";
            return actions;
        }

        private string getListActions()
        {
            // Precedence is listSectionsJson, then sections from addListSection, then loose queued
            // rows wrapped in one section titled listTitle.
            var actions = listSectionsJson;
            if (string.IsNullOrEmpty(actions))
            {
                foreach (string jsonSection in listSections)
                {
                    actions += jsonSection;
                }
                // The bracket wrap runs only when at least one section exists, so an empty list
                // stays "" for the next fallback.
                if (!string.IsNullOrEmpty(actions))
                    actions = @"[" + actions + @"]";
            }
            if (string.IsNullOrEmpty(actions))
            {
                // Reached only when no sections exist, so rows queued after the last
                // addListSection call are used here only in that case.
                foreach (string[] item in listActionListItems) // ["list item id", "list item title", "description"]
                {
                    string id = item[0];
                    string title = item[1];
                    string desc = item[2];
                    actions += @" {
                                                ""id"": """ + id + @""",
                                                ""title"": """ + title + @""",
                                                ""description"": """ + desc + @"""
                                            },";
                }
                if (!string.IsNullOrEmpty(actions))
                {
                    actions = @"[
                                                {
                                                    ""title"": """ + this.listTitle + @""",
                                                    ""rows"": [
                                                        " + actions + @"
                                                    ]
                                                }
                                            ]";
                }
            }
            // With no sections or rows the action is omitted and "" is returned.
            if (!string.IsNullOrEmpty(actions))
            {
                actions = @"""action"": {
                                                ""button"": """ + this.listButtonText + @""",
                                                ""sections"": " + actions + @"
                                            }";
            }
            return actions;
        }
        private string getReplyButtons()
        {
            string replyButtons = "";
            // btnType is read, but every queued entry is written as a reply object with value as
            // id and title as title.
            foreach (string[] buttonDetails in listButtons)  // fields - [buttonType, value, title]
            {
                string btnType = buttonDetails[0];
                string btnValue = buttonDetails[1];
                string btnTitle = buttonDetails[2];
                replyButtons += @"
                                            {
                                                ""type"": ""reply"",
                                                ""reply"": {
                                                    ""id"": """ + btnValue + @""",
                                                    ""title"": """ + btnTitle + @"""
                                                }
                                            },
                                        ";
            }
            // With no buttons queued the whole action is omitted.
            if (!string.IsNullOrEmpty(replyButtons))
            {
                replyButtons = @"""action"": {
                                                    ""buttons"": [
                                                        " + replyButtons + @"
                                                    ]
                                                }";
            }
            return replyButtons;
        }
        private string getInteractiveHeader()
        {
            // The header property wins; otherwise the queued header texts are used, and the chosen
            // text is written back to header.
            string headerText = header;
            if (string.IsNullOrEmpty(headerText))
            {
                foreach (string text in listHeaderText)
                {
                    headerText = text;   // only first is permitted
                }
            }
            header = headerText;
            var headerParams = "";
            // A text header returns at once, so queued media headers are only used when no header
            // text exists.
            if (!string.IsNullOrEmpty(headerText))
            {
                headerParams = @" 
                                    ""header"": {
                                        ""type"":""text"",
                                        ""text"":""" + headerText + @"""
                                    },
                                ";
                return headerParams;
            }
            else
            {
                // For interactive types addJsonUpperBracket leaves the media fragment unwrapped,
                // so it sits directly inside the header object.
                headerParams = getHeaderParameters();
                if (!string.IsNullOrEmpty(headerParams))
                {
                    headerParams = @" 
                                    ""header"": {
                                        " + headerParams + @"
                                    },
                                ";
                }
                return headerParams;
            }
        }
        private string getInteractiveBody()
        {
            // Precedence is text.body, then body, then the queued body texts; the chosen value is
            // saved back to body.
            string bodyText = body;
            if (!string.IsNullOrEmpty(text.body))
            {
                bodyText = text.body;
            }
            else if (string.IsNullOrEmpty(bodyText))
            {
                foreach (string text in listBody)
                {
                    bodyText = text;   // only first is permitted
                }
            }
            body = bodyText;
            if (!string.IsNullOrEmpty(bodyText))
            {
                bodyText = @"""body"": {
                                    ""text"": """ + bodyText + @"""
                                },";
            }
            return bodyText;
        }
        private string getInteractiveFooter()
        {
            // The footer property wins over queued footer texts, and the chosen value is saved
            // back to footer.
            string footerText = footer;
            if (string.IsNullOrEmpty(footerText))
            {
                foreach (string text in listFooterText)
                {
                    footerText = text;   // only first is permitted
                }
            }
            footer = footerText;
            if (!string.IsNullOrEmpty(footerText))
            {
                footerText = @"""footer"": {
                                    ""text"": """ + footerText + @"""
                                },";
            }
            return footerText;
        }

        /// <summary>
        /// Queued texts are concatenated first; each media kind present then replaces the whole
        /// result, so with several kinds the last in the order image, video, audio, document,
        /// location is the only one kept.
        /// </summary>
        private string getHeaderParameters()
        {
            string headerParams = "";
            foreach (string text in listHeaderText)
            {
                // Text header parameters are only read on the template path, since
                // getInteractiveHeader returns earlier whenever a header text exists.
                headerParams += getTextInComponent(text);
            }
            if (listHeaderImage.Count > 0)
            {
                string link = listHeaderImage[0];
                string id = listHeaderImage[1];
                string filename = listHeaderImage[2];
                string filecontent = listHeaderImage[3];
                headerParams = addJsonUpperBracket(getMediaComponent(WhatsappMessage.typeImage, link,""  , filename, id, filecontent));
            }
            if (listHeaderVideo.Count > 0)
            {
                string link = listHeaderVideo[0];
                string caption = listHeaderVideo[1];
                string id = listHeaderVideo[2];
                string filename = listHeaderVideo[3];
                string filecontent = listHeaderVideo[4];
                headerParams = addJsonUpperBracket(getMediaComponent(WhatsappMessage.typeVideo, link, caption, filename, id, filecontent));
            }
            if (listHeaderAudio.Count > 0)
            {
                string link = listHeaderAudio[0];
                string id = listHeaderAudio[1];
                string filename = listHeaderAudio[2];
                string filecontent = listHeaderAudio[3];
                headerParams = addJsonUpperBracket(getMediaComponent(WhatsappMessage.typeAudio, link, "", filename, id, filecontent));
            }
            if (listHeaderDocument.Count > 0)
            {
                string link = listHeaderDocument[0];
                string filename = listHeaderDocument[1];
                string id = listHeaderDocument[2];
                string filecontent = listHeaderDocument[3];
                headerParams = addJsonUpperBracket(getMediaComponent(WhatsappMessage.typeDocument, link, "", filename, id, filecontent));
            }
            if (listHeaderLocation.Count > 0)
            {
                string latitude = listHeaderLocation[0];
                string longitude = listHeaderLocation[1];
                string name = listHeaderLocation[2];
                string address= listHeaderLocation[3];
                headerParams = addJsonUpperBracket(getLocationComponent(latitude, longitude, name, address));
            }
            // Strips the comma after the final object so the fragments form a valid list, e.g. two
            // texts give "{...},{...}" rather than "{...},{...},".
            headerParams = System.Text.RegularExpressions.Regex.Replace(headerParams, "},$", @"}");
            return headerParams;
        }

        private string getTemplateMessagingHeader()
        {
            string templateMessagingHeader = "";
            // The same header parameter logic serves templates, but here media fragments are
            // wrapped into parameter objects by addJsonUpperBracket.
            var headerParams = getHeaderParameters();
            if (!string.IsNullOrEmpty(headerParams))
            {
                templateMessagingHeader = @"{
                                            ""type"": ""header"",
                                            ""parameters"": [
                                                " + headerParams + @"
                                            ]
                                        },";
            }
            return templateMessagingHeader;
        }
        private string getTemplateMessagingBody()
        {
            string templateMessagingBody = "";
            string bodyParams = "";
            // Each queued body text becomes one positional text parameter, in the order
            // addBodyText was called.
            foreach (string text in listBody)
            {
                bodyParams += getTextInComponent(text);
            }
            bodyParams = System.Text.RegularExpressions.Regex.Replace(bodyParams, "},$", @"}");
            if (!string.IsNullOrEmpty(bodyParams))
            {
                templateMessagingBody = @"{
                                        ""type"": ""body"",
                                        ""parameters"": [
                                            " + bodyParams + @"
                                        ]
                                    },";
            }
            return templateMessagingBody;
        }
        private string getTemplateMessagingButtons()
        {
            string templateMessagingButton = "";
            // The index counts every queued button, including reply buttons that emit nothing
            // here, e.g. with [reply, url, copy_code] the url button gets index "1" and copy_code
            // gets "2".
            int waButtonIndex = 0;
            foreach (string[] buttonDetails in listButtons)  // fields - [buttonType, value, title]
            {
                string waButtonType = buttonDetails[0];
                string waButtonValue = buttonDetails[1];
                // Only url and copy_code entries produce template button components; other types
                // only advance the index.
                if (waButtonType == WhatsappMessage.subTypeUrlButton)
                {
                    templateMessagingButton += @"{
                                                ""type"": ""button"",
                                                ""sub_type"": ""url"",
                                                ""index"": """ + waButtonIndex + @""",
                                                ""parameters"": [
                                                    {
                                                        ""type"": ""text"",
                                                        ""text"": """ + waButtonValue + @""" 
                                                    }
                                                ]
                                            },";
                }
                else if (waButtonType == WhatsappMessage.subTypeCopyCodeButton)
                {
                    templateMessagingButton += @" {
                                                ""type"": ""button"",
                                                ""sub_type"": ""copy_code"", 
                                                ""index"": """ + waButtonIndex + @""",
                                                ""parameters"": [
                                                    {
                                                        ""type"": ""coupon_code"", 
                                                        ""coupon_code"": """ + waButtonValue + @""" 
                                                    }
                                                ]
                                            },";
                }
                waButtonIndex++;
            }
            templateMessagingButton = System.Text.RegularExpressions.Regex.Replace(templateMessagingButton, "},$", @"}");
            return templateMessagingButton;
        }
        private string getTemplateMessagingComponents()
        {
            // The three parts are built independently from the shared lists and concatenated; an
            // empty part contributes only whitespace.
            var templateMessagingHeader = getTemplateMessagingHeader();
            var templateMessagingBody = getTemplateMessagingBody();
            var templateMessagingButton = getTemplateMessagingButtons();
            string component = templateMessagingHeader + @"
                                            " + templateMessagingBody + @"
                                            " + templateMessagingButton;
            // Removes the comma after the last component object when the text ends with it.
            component = System.Text.RegularExpressions.Regex.Replace(component, "},$", @"}");
            return component;
        }
        private string addJsonUpperBracket(string jsonData)
        {
            // Interactive headers embed the media fragment directly, while template parameters
            // need it wrapped in its own object with a trailing comma.
            if (typesInteractive.Contains(this.type))
                return jsonData;
            else
                return @"{
                            " + jsonData + @"
                        },";

        }
    }
}
