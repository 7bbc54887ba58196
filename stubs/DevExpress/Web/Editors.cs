// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2), written from the callers in 001_garvaNor:
// the ASPx editors that garvaNor.Controls.BrowserControls extends. Each is the matching ASP.NET
// control, so it renders real HTML and takes its posted value; IPropertiesOwner lets it own a
// PropertiesBase settings object.
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class ASPxButton : Button, IPropertiesOwner { }

    public partial class ASPxCheckBox : CheckBox, IPropertiesOwner { }

    public class ASPxRadioButton : RadioButton, IPropertiesOwner { }

    /// <summary>Text box: an &lt;input type="text"&gt;; Text, ID, Width and MaxLength come from TextBox.</summary>
    public class ASPxTextBox : TextBox, IPropertiesOwner { }

    /// <summary>Date editor, kept as a text box holding the date text.</summary>
    public partial class ASPxDateEdit : TextBox, IPropertiesOwner { }

    /// <summary>Drop-down editor, kept as a text box holding the edited text.</summary>
    public class ASPxDropDownEdit : TextBox, IPropertiesOwner { }

    public class ASPxHiddenField : HiddenField, IPropertiesOwner { }

    /// <summary>Link: NavigateUrl and Text come from HyperLink.</summary>
    public class ASPxHyperLink : HyperLink, IPropertiesOwner { }

    public class ASPxImage : Image, IPropertiesOwner { }

    public class ASPxListBox : ListBox, IPropertiesOwner { }

    public class ASPxPanel : Panel, IPropertiesOwner { }
}
