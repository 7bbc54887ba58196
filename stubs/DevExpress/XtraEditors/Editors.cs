// Stand-in for DevExpress WinForms (DevExpress.XtraEditors v14.2), written from the callers in
// 001_garvaNor (ssSimpleButton, ssLabel, ssPictureEdit, ssMemoEdit): each editor is the matching
// System.Windows.Forms control plus the DevExpress members those callers set.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum ImageAlignToText { None, LeftCenter }

    public class SimpleButton : Button
    {
        readonly AppearanceObject appearance = new AppearanceObject();

        public SimpleButton()
        {
            ImageAlign = ContentAlignment.MiddleLeft;
            TextImageRelation = TextImageRelation.ImageBeforeText;
            appearance.Changed += delegate
            {
                if (appearance.Options.UseFont) Font = appearance.Font;
                if (appearance.Options.UseForeColor) ForeColor = appearance.ForeColor;
            };
        }

        public AppearanceObject Appearance { get { return appearance; } }

        /// <summary>Kept only: the image always sits at the left of the caption, both centred vertically (LeftCenter).</summary>
        public ImageAlignToText ImageToTextAlignment { get; set; }
    }

    public enum LabelAutoSizeMode { Default, Vertical }

    public class LabelControl : Label
    {
        LabelAutoSizeMode autoSizeMode;

        /// <summary>Vertical wraps the text at the label's width and fits the height to it (unless docked to fill or to a side).</summary>
        public LabelAutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set { autoSizeMode = value; FitHeight(); }
        }

        public ToolTipController ToolTipController { get; set; }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            FitHeight();
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            FitHeight();
        }

        void FitHeight()
        {
            // A label docked to fill or to a side takes its height from the parent.
            if (autoSizeMode != LabelAutoSizeMode.Vertical || Width <= 0 || (Dock != DockStyle.None && Dock != DockStyle.Top && Dock != DockStyle.Bottom)) return;
            int height = TextRenderer.MeasureText(Text, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak).Height;
            if (height > 0 && height != Height) Height = height;
        }
    }

    public class PictureEdit : PictureBox
    {
        readonly RepositoryItemPictureEdit properties = new RepositoryItemPictureEdit();

        public RepositoryItemPictureEdit Properties { get { return properties; } }
        public ToolTipController ToolTipController { get; set; }
    }

    /// <summary>Multi-line text box; ReadOnly comes from TextBox.</summary>
    public class MemoEdit : TextBox
    {
        readonly RepositoryItemMemoEdit properties;

        public MemoEdit()
        {
            Multiline = true;
            properties = new RepositoryItemMemoEdit(this);
        }

        public RepositoryItemMemoEdit Properties { get { return properties; } }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The picture editor's settings; the designer brackets its setup with BeginInit/EndInit.</summary>
    public class RepositoryItemPictureEdit : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemMemoEdit
    {
        readonly TextBox owner;

        internal RepositoryItemMemoEdit(TextBox owner)
        {
            this.owner = owner;
        }

        public ScrollBars ScrollBars { get { return owner.ScrollBars; } set { owner.ScrollBars = value; } }
    }
}
