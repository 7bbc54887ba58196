/*
 * Holds the grid's persisted settings: the XML resource name, the assembly file name, the table
 * name and a data set reference. Every value is stored through PropertiesBase's keyed get/set
 * helpers. A setter writes and calls Changed only when the new value differs, so assigning an
 * equal value raises no notification. Assign copies all of these settings from another instance
 * inside one BeginUpdate/EndUpdate batch.
 */
using System.ComponentModel;
using DevExpress.Web;
using System.Web.UI;

namespace garvaNor.Controls.BrowserControls.ASPxGridView
{
    public class ssASPxGridViewProperties : ssASPxGridViewPropertiesBase
    {
        public ssASPxGridViewProperties(ASPxGridView grid) : base(grid) { }

        #region New Properties
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Description("The Name of the Resource XML from where the grid will populate")]        
        public string XMLResourceName
        {
            get { return GetStringProperty("XMLResourceName", ""); }
            set
            {
                // String != compares values, so re-assigning equal text leaves the stored value
                // untouched and skips Changed.
                if (value != XMLResourceName)
                {
                    SetStringProperty("XMLResourceName", "", value);
                    Changed();
                }
            }
        }

        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Description("The Name of the Resource Assembly File Name i.e. where the XML Resource XML exists")]
        public string AssemblyFileName
        {
            get { return GetStringProperty("AssemblyFileName", ""); }
            set
            {
                if (value != AssemblyFileName)
                {
                    SetStringProperty("AssemblyFileName", "", value);
                    Changed();
                }
            }
        }

        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Description("The Name of the Table of ssDataSet")]
        public string TableName
        {
            get { return GetStringProperty("TableName", ""); }
            set
            {
                if (value != TableName)
                {
                    SetStringProperty("TableName", "", value);
                    Changed();
                }
            }
        }

        [Browsable(false)]
        [NotifyParentProperty(true)]        
        [Description("Reference of the ssDataSet")]
        public ssDataSet ssDataSet
        {
            get { return (ssDataSet)GetObjectProperty("ssDataSet", null); }
            set
            {
                // The casts to object make this a reference comparison, so only a different data
                // set instance counts as a change.
                if ((object)value != (object)ssDataSet)
                {
                    SetObjectProperty("ssDataSet", null, value);
                    Changed();
                }
            }
        }
        #endregion

        /// <summary>
        /// base.Assign copies the shared settings first; the grid-specific ones are copied only
        /// when the source is also a grid settings object.
        /// </summary>
        public override void Assign(PropertiesBase source)
        {
            BeginUpdate();
            try
            {
                base.Assign(source);
                ssASPxGridViewProperties src = source as ssASPxGridViewProperties;
                if (src != null)
                {
                    this.XMLResourceName = src.XMLResourceName;
                    this.AssemblyFileName = src.AssemblyFileName;
                    this.TableName = src.TableName;
                    // Copies the reference, so both settings objects point to the same data set.
                    this.ssDataSet = src.ssDataSet;
                }
            }
            finally
            {
                // Runs in finally so the update batch is closed even if copying throws.
                EndUpdate();
            }
        }
    }

    public class ssASPxGridViewPropertiesBase : ssASPxPropertyBase
    {
        public ssASPxGridViewPropertiesBase(ASPxGridView grid) : base(grid) { }

        /// <summary>
        /// The cast holds because the only constructor accepts an ASPxGridView as owner.
        /// </summary>
        protected ASPxGridView Grid { get { return (ASPxGridView)this.Owner; } }
    }
}
