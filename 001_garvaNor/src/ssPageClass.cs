/*
 * Common base of the web pages built on this library (003 shPageClass and the web app's pages).
 */
namespace garvaNor
{
    public class ssPageClass : System.Web.UI.Page
    {
        /// <summary>The page's message line (a ucMessage with this ID in the view).</summary>
        protected ucMessage uc_Message;

        /// <summary>A new reference number (serial REFNO, e.g. A000000001).</summary>
        protected string getRefNo()
        {
            return ssFunctions.GetNewUniqueKey("REFNO");
        }
    }

    /// <summary>The message line of a page: Set shows the text.</summary>
    public class ucMessage : System.Web.UI.WebControls.Label
    {
        /// <summary>True when the control stands on a page, so a message set on it is shown.</summary>
        public bool IsValid { get { return Page != null; } }

        public void Set(string cMessage)
        {
            Text = cMessage;
            Visible = true;
        }
    }
}
