// Stand-in for DevExpress WinForms (DevExpress.Utils v14.2), written from the callers in
// 001_garvaNor: the appearance object of buttons and grid cells, and the tooltip controller
// that ssHelp's picture and label share.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>Which appearance settings the owner uses instead of its own.</summary>
    public class AppearanceOptions
    {
        readonly AppearanceObject owner;
        bool useFont, useForeColor;

        internal AppearanceOptions(AppearanceObject owner)
        {
            this.owner = owner;
        }

        public bool UseFont { get { return useFont; } set { useFont = value; owner.OnChanged(); } }
        public bool UseForeColor { get { return useForeColor; } set { useForeColor = value; owner.OnChanged(); } }
    }

    /// <summary>Font and text colour; the owner applies them when the matching option is on.</summary>
    public class AppearanceObject
    {
        Font font = Control.DefaultFont;
        Color foreColor;
        readonly AppearanceOptions options;

        public AppearanceObject()
        {
            options = new AppearanceOptions(this);
        }

        internal event EventHandler Changed;

        internal void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        public Font Font { get { return font; } set { font = value; OnChanged(); } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; OnChanged(); } }
        public AppearanceOptions Options { get { return options; } }
    }

    public class ToolTipController : Component
    {
    }
}
