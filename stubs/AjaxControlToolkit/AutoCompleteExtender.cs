// Stand-in for the AjaxControlToolkit AutoCompleteExtender (called by the top-folder pages of
// 002_ConnectDotNet): it renders nothing; the page method named in ServiceMethod answers
// the suggestions, and CreateAutoCompleteItem gives an item as the toolkit's client script reads it.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class AutoCompleteExtender : Control
    {
        public string TargetControlID { get; set; }
        public string ServiceMethod { get; set; }
        public string ServicePath { get; set; }
        public int MinimumPrefixLength { get; set; }
        public int CompletionSetCount { get; set; }

        /// <summary>The item as JSON {"First": text, "Second": value}.</summary>
        public static string CreateAutoCompleteItem(string text, string value)
        {
            return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(new { First = text, Second = value });
        }
    }
}
