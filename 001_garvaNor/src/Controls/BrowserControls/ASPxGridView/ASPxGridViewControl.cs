/*
 * Builds a DevExpress grid whose columns are defined by rows from an XML resource rather than
 * generated from the data. The grid subclass owns a settings object (Torrirel) and a helper that
 * holds a reference back to the grid. Prepare on the grid hands off to the helper, which reads the
 * settings, rebuilds every column, sizes the grid to the sum of the column widths and binds it to
 * a table of the configured data set. The resource name, assembly file name, table name and data
 * set must therefore all be set before Prepare is called. The file also defines a column subclass
 * with its own settings object and two cell templates.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;

using DevExpress.Web;
using garvaNor.Controls.BrowserControls;

namespace garvaNor.Controls.BrowserControls.ASPxGridView
{
    /// <summary>
    /// Grid control that pairs the DevExpress grid with a settings object and a column-building
    /// helper, both created in the constructor.
    /// </summary>
    [DefaultProperty("Torrirel")]
    [ToolboxData("<{0}:ASPxGridView runat=\"server\" ID=\"ASPxGridView\"></{0}:ASPxGridView>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ASPxGridView : DevExpress.Web.ASPxGridView
    {
        #region Attributes
        /// <summary>
        /// Settings object owned by this grid; Prepare reads the resource name, assembly file,
        /// table name and data set from it.
        /// </summary>
        ssASPxGridViewProperties torrirel;
        ssASPxGridViewFunctionality aspxGridFunctionality;
        #endregion

        #region Constructors
        public ASPxGridView()
            : base()
        {
            this.torrirel = new ssASPxGridViewProperties(this);
            this.aspxGridFunctionality = new ssASPxGridViewFunctionality();
            // The helper is created with its parameterless constructor, so its back-reference is
            // assigned here; its Prepare dereferences that reference and would fail if it were
            // left null.
            this.aspxGridFunctionality.ssASPxGridView = this;
        }
        #endregion

        #region ssProperties
        [BrowsableAttribute(true)]
        [CategoryAttribute("Torrirel")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [AutoFormatDisable]
        [NotifyParentProperty(false)]
        public ssASPxGridViewProperties Torrirel
        {
            get { return this.torrirel; }
        }
        #endregion

        /// <summary>
        /// Discards the helper's bool result. Calling this again clears the columns and rebuilds
        /// them, so repeated calls do not pile up duplicate columns.
        /// </summary>
        public void Prepare()
        {
            this.aspxGridFunctionality.Prepare();
        }
    }

    #region ssGridViewTitleTemplateColumn Propeties
    [DefaultProperty("Torrirel")]
    [ToolboxData("<{0}:ASPxButton runat=\"server\" Text=\"Button\"></{0}:ASPxButton>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class GridViewDataTextColumn : DevExpress.Web.GridViewDataTextColumn
    {
        #region Attributes
        ssGridViewDataTextColumnProperties torrirel;
        #endregion

        #region Constructors
        /// <summary>
        /// Column variant that carries its own settings object, tagged with the base class name
        /// "GridViewDataTextColumn".
        /// </summary>
        public GridViewDataTextColumn()
            : base()
        {
            this.torrirel = new ssGridViewDataTextColumnProperties(this);
        }
        #endregion

        #region ssProperties
        [BrowsableAttribute(true)]
        [CategoryAttribute("Torrirel")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [AutoFormatDisable]
        [NotifyParentProperty(false)]
        public ssGridViewDataTextColumnProperties Torrirel
        {
            get { return this.torrirel; }
        }
        #endregion
    }

    public class ssGridViewDataTextColumnProperties : ssASPxPropertyBase
    {
        public ssGridViewDataTextColumnProperties(GridViewDataTextColumn source)
            : base(source)
        {
            this.ssCommonBaseClass = "GridViewDataTextColumn";
        }

        /// <summary>
        /// Only the getter is overridden, so the assignment in the constructor still uses the base
        /// class's internal setter.
        /// </summary>
        public override string ssCommonBaseClass { get { return base.ssCommonBaseClass; } }
    }
    #endregion

    #region ssGridFunctionality class
    /// <summary>
    /// Builds the grid's columns from resource rows, using GetControlsRows and IsColumnVisible
    /// inherited from ssGridFunctionality.
    /// </summary>
    internal class ssASPxGridViewFunctionality : ssGridFunctionality
    {
        /// <summary>
        /// Left null by the parameterless constructor until the caller assigns it.
        /// </summary>
        public ASPxGridView ssASPxGridView;

        #region Constructor
        public ssASPxGridViewFunctionality() : base() { }
        
        public ssASPxGridViewFunctionality(ASPxGridView ssASPxGridView)
        {
            this.ssASPxGridView = ssASPxGridView;
        }
        #endregion
        
        internal bool Prepare()
        {
            ssASPxGridViewProperties torrirel = this.ssASPxGridView.Torrirel;
            // Clearing first makes Prepare idempotent with respect to columns.
            this.ssASPxGridView.Columns.Clear();

            // Without this, the grid would add columns of its own alongside the ones built below.
            this.ssASPxGridView.AutoGenerateColumns = false;
            this.ssASPxGridView.SettingsEditing.Mode = GridViewEditingMode.PopupEditForm;

            // Only rows matching Type ='FL' become columns; each row supplies ColumnIf,
            // DataTemplate, ColumnName, ColumnHeader and ColumnLength.
            DataRow[] dRows = GetControlsRows(torrirel.XMLResourceName, torrirel.AssemblyFileName, "Type ='FL'");
            // Running sum of pixel widths of the columns actually added; widths 100 and 150 give a
            // 250-pixel grid.
            int totalWidth = 0;
            foreach (DataRow dRow in dRows)
            {
                // A skipped row adds neither a column nor any width.
                if (!IsColumnVisible(dRow["ColumnIf"].ToString())) continue;

                GridViewDataColumn gridViewDataColumn;
                string DataTemplateEditorType = dRow["DataTemplate"].ToString();

                Assembly assemblyEditor = System.Reflection.Assembly.LoadFrom(
                    ssFunctions.GetAssemblyFileName(torrirel.AssemblyFileName));                
                object objectEditor = assemblyEditor?.CreateInstance(assemblyEditor.GetName(true).Name + "." + DataTemplateEditorType);

                // Plain text column, used when DataTemplate is empty or does not resolve to a grid
                // column.
                GridViewDataTextColumn textColumn = new GridViewDataTextColumn();
                
                // A non-empty DataTemplate names a type inside the resource assembly: for an
                // assembly named MyAssembly and DataTemplate DateColumn the type looked up is
                // MyAssembly.DateColumn.
                if (!DataTemplateEditorType.ssEmpty())
                {
                    Assembly assembly = System.Reflection.Assembly.LoadFrom(
                    ssFunctions.GetAssemblyFileName(torrirel.AssemblyFileName));
                    object obj = assembly?.CreateInstance(assembly.GetName(true).Name + "." + DataTemplateEditorType);

                    // CreateInstance returns null when the type is not found, and the as-cast
                    // yields null for other types; either way the text column is used.
                    gridViewDataColumn = obj as GridViewDataColumn ?? textColumn;
                    gridViewDataColumn.Name = dRow["ColumnName"].ToString();
                    gridViewDataColumn.Caption = dRow["ColumnHeader"].ToString();
                    gridViewDataColumn.FieldName = dRow["ColumnName"].ToString();
                    // ColumnLength must convert to an integer; a non-numeric value or DBNull
                    // throws and stops Prepare partway through.
                    gridViewDataColumn.Width = new Unit(Convert.ToInt32(dRow["ColumnLength"]), UnitType.Pixel);
                    gridViewDataColumn.Visible = true;
                }
                else {
                    textColumn.Name = dRow["ColumnName"].ToString();
                    textColumn.Caption = dRow["ColumnHeader"].ToString();
                    textColumn.FieldName = dRow["ColumnName"].ToString();
                    textColumn.Width = new Unit(Convert.ToInt32(dRow["ColumnLength"]), UnitType.Pixel);
                    textColumn.Visible = true;
                    gridViewDataColumn = textColumn;
                }

                this.ssASPxGridView.Columns.Add(gridViewDataColumn);
                totalWidth += Convert.ToInt32(dRow["ColumnLength"]);
            }
            // The grid is exactly as wide as the sum of its column widths.
            this.ssASPxGridView.Width = new Unit(totalWidth, UnitType.Pixel);
            // The table is looked up by name in the configured data set, so ssDataSet must be set
            // before Prepare runs.
            this.ssASPxGridView.DataSource = torrirel.ssDataSet.Tables[torrirel.TableName];
            // Binding happens after the columns are in place so that they map onto the table's
            // fields.
            this.ssASPxGridView.DataBind();

            // Always returns true; the caller shown ignores the result.
            return true;
        }
    }
    #endregion

    #region suppliment to the class
    /// <summary>
    /// Cell template that puts an editable text box holding the cell's value into each data cell.
    /// </summary>
    public class TextBoxTemplateColumn : ITemplate
    {
        #region ITemplate Members
        public void InstantiateIn(Control container)
        {
            // The cast throws if the template is used anywhere other than a grid data-item
            // container.
            DevExpress.Web.GridViewDataItemTemplateContainer Container = (DevExpress.Web.GridViewDataItemTemplateContainer)container;

            DevExpress.Web.ASPxTextBox txtDiplayOrder = new DevExpress.Web.ASPxTextBox();
            txtDiplayOrder.ID = "txtDisplayOrder";
            txtDiplayOrder.Width = 250;
            txtDiplayOrder.MaxLength = 5;
            // A cell whose text is exactly "C000000001" shows an empty box; any other text is
            // shown unchanged.
            txtDiplayOrder.Text = (Container.Text.ToString() == "C000000001") ? string.Empty : Container.Text.ToString();
            container.Controls.Add(txtDiplayOrder);
        }
        #endregion
    }
    // Class that places a DevExpress.Web.ASPxHyperlink into each cell. 
    class MyHyperlinkTemplate : ITemplate
    {
        string template = "";
        public MyHyperlinkTemplate(string template)
        {
            this.template = template;
        }
        public void InstantiateIn(Control container)
        {
            DevExpress.Web.ASPxHyperLink hl = new DevExpress.Web.ASPxHyperLink();
            DevExpress.Web.GridViewDataItemTemplateContainer gridContainer = (DevExpress.Web.GridViewDataItemTemplateContainer)container;
            // Create the link's URL from the data field's value. 
            hl.NavigateUrl = String.Format("{0}?Device={1}", this.template, gridContainer.KeyValue);
            // Display the field's value in the hyperlink. 
            hl.Text = String.Format("{0}", gridContainer.Text);
            // Insert the hyperlink in the container control.
            container.Controls.Add(hl);
        }
    }
    #endregion

}
