/*
 * Names where daldaLioControl.Prepare finds its column layout. XmlName and AssemblyFileName are
 * passed together to ssResource.GetString, and the XML text it returns becomes the table of column
 * rows. Both start as empty strings rather than null.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.Design;
using System.Web;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Base.Handler;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Grid;

namespace garvaNor.Controls
{
    /// <summary>
    /// The attached converter rebuilds the object on every sub-property edit, so these two strings
    /// are all the state it carries between edits.
    /// </summary>
    [TypeConverter(typeof(GridPrepareExpandableObjectConverter))]
    public class GridPrepare
    {
        private string _xmlName = "";
        [Category("TorriRel"), Browsable(true), Description("Fully qualify Name of the Resource, XML definition of Grid preparation")]
        public string XmlName
        {
            get { return _xmlName; }
            set { _xmlName = value; }
        }
        private string _assemblyFileName = "";
        [Category("TorriRel"), Browsable(true), Description("EXE or DLL file name of the Resource where the XML Resource is present")]
        public string AssemblyFileName
        {
            get { return _assemblyFileName; }
            set { _assemblyFileName = value; }
        }
    }
}
