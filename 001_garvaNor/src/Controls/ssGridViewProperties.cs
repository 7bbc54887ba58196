/*
 * Holds the design-time settings of daldaLioControl, exposed as its TorriRel property. GridPrepare
 * names the XML resource that Prepare reads to build the columns. ssDataSet is hidden from the
 * property grid and from designer serialization, so it is never written to form code, and each
 * instance starts with a new ssDataSet.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Web.UI;
namespace garvaNor.Controls
{
    [TypeConverter(typeof(ssGridViewPropertiesExpandableObjectConverter))]
    public class ssGridViewProperties
    {
        private GridPrepare _grridPrepare = new GridPrepare();
        /// <summary>
        /// Content serialization makes the designer write XmlName and AssemblyFileName into form
        /// code on this existing object instead of replacing it.
        /// </summary>
        [Category("TorriRel"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), PersistenceMode(PersistenceMode.InnerProperty)]
        public GridPrepare GridPrepare
        {
            get { return this._grridPrepare; }
            set { this._grridPrepare = value; }
        }

        private ssDataSet _ssDataSet = new ssDataSet();
        private string _TableName = "";
        [Category("TorriRel"), Browsable(true), Description("Name of the Data Table which must be in ssDataSet Referance")]
        public string TableName
        {
            get { return this._TableName; }
            set { this._TableName = value; }
        }
        [Category("TorriRel"), Browsable(false), Description("Object Reference of ssDataSet"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ssDataSet ssDataSet
        {
            get { return this._ssDataSet; }
            set { this._ssDataSet = value; }
        }
    }
}
