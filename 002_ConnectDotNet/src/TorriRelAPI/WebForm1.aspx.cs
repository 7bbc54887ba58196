/*
 * Lets a user post edited JSON to a chosen endpoint and shows the reply on the page. On every
 * request, Page_Load rebuilds the target address in lblFullURL from the base URL box and the API
 * picker. btnPost_Click then reads that label, posts the JSON through one HttpClient shared by all
 * requests, and colours and fills the result area and the modal from the status and body.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        public const string TypeString = "String";
        public const string TypeInt = "Int";
        public const string TypeDouble = "Double";
        public const string TypeBoolean = "Boolean";

        private static readonly HttpClient httpClient = new HttpClient();

        protected HtmlForm form1;
        protected TextBox txtURL;
        protected DropDownList ddlAPIList;
        protected TextBox txtOtherAPI;
        protected Label lblFullURL;
        protected TextBox txtJson;
        protected Button btnPost;
        protected HtmlGenericControl divResult;
        protected LinkButton LinkBeautify;
        protected HtmlGenericControl pResult;
        protected HtmlGenericControl DemoDesignModalHeading;
        protected HtmlGenericControl DemoDesignModalbody;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Defaults are set only on the first load, so values the user edits are kept across
            // postbacks.
            if (!this.Page.IsPostBack)
            { 
                txtURL.Text = "https://cloud.example/shrdbms/dotnet/api/torrirel/";
                txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"pan\": \"PAN3145\"\r\n}";
                divResult.Visible = false;
            }
            // The "otherAPI" choice takes its path from the free-text box; any other choice uses
            // the item's own value.
            string URLValue = ddlAPIList.SelectedItem.Value == "otherAPI" ? txtOtherAPI.Text : ddlAPIList.SelectedItem.Value;
            // This runs before the click handler in the page lifecycle, so btnPost_Click always
            // posts to the address built from the current inputs.
            lblFullURL.Text = txtURL.Text + URLValue;
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            HttpContent httpContentCloud = new StringContent(txtJson.Text, Encoding.UTF8, "application/json");
            var response = httpClient.PostAsync(lblFullURL.Text, httpContentCloud).Result;

            HttpStatusCode ResultStatus = response.StatusCode;
            string resultContent = response.Content.ReadAsStringAsync().Result;
            // The body is already read into a string, so the response and request content can be
            // released here.
            response.Dispose();
            httpContentCloud.Dispose();
            divResult.Visible = true;
            if (ResultStatus == HttpStatusCode.OK)
            {
                pResult.Style.Add("color", "darkgreen");
                // Encoding makes the reply show as literal text rather than as markup.
                pResult.InnerHtml = WebUtility.HtmlEncode(resultContent);
                try
                {
                    dynamic dynObj = JsonConvert.DeserializeObject(resultContent);
                    setDemoDesign(dynObj);

                    // A 200 reply whose "success" field is "0" is still shown in red; if the body
                    // does not parse as JSON, the exception is dropped and the text stays green.
                    if (dynObj["success"] == "0")
                    {
                        pResult.Style.Add("color", "darkred");
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                pResult.Style.Add("color", "darkred");
                pResult.InnerHtml = ResultStatus.ToString() + " :  " + WebUtility.HtmlEncode(resultContent);
                setDemoErrorDesign(ResultStatus, resultContent);
            }
        }
        private void setDemoErrorDesign(HttpStatusCode ResultStatus, string resultContent)
        {
            // Only the status name goes into the heading unencoded; the response body is encoded
            // before it is put into the alert.
            DemoDesignModalHeading.InnerHtml = "<i class='fa fa-globe' aria-hidden='true'></i> " + ResultStatus.ToString();
            DemoDesignModalbody.InnerHtml = string.Format(@"<div class='alert alert-danger'>
                                  <strong>{0} : </strong>  {1} !
                                </div>", ResultStatus, WebUtility.HtmlEncode(resultContent));
        }
    }
}
