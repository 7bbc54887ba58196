/*
 * Subclasses the DevExpress grid so that its default view is daldaLioViewControl and its columns
 * come from an XML resource. RegisterAvailableViewsCore adds the registrator under that view name,
 * and CreateDefaultView asks for it by the same name. Prepare runs after the view exists: it reads
 * the TorriRel settings, loads the resource rows and appends one column per visible field row.
 * Visibility is decided by IsColumnVisible, which loads an assembly from cHomeDir and runs a
 * parameterless Boolean method.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Security.Permissions;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Reflection;

namespace garvaNor.Controls.DesktopControls
{
    [ToolboxBitmap(typeof(DevExpress.XtraGrid.GridControl))]
    public class daldaLioControl : GridControl
    {
        private daldaLioViewControl gridView;


        /// <summary>
        /// File extensions tried, in this order, for each dotted prefix of a ColumnIf expression.
        /// </summary>
        String[] extensions = { "Dll", "Exe" };

        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ssGridViewProperties TorriRel
        {
            get { return _TorriRel; }
            set
            {
                _TorriRel = value;
                this.Invalidate();
            }
        }
        private ssGridViewProperties _TorriRel = new ssGridViewProperties();
        public override DevExpress.XtraGrid.Views.Base.BaseView CreateView(string name)
        {
            return base.CreateView(name);
        }
        protected override  DevExpress.XtraGrid.Views.Base.BaseView CreateDefaultView()
        {
            return CreateView("daldaLioViewControl");
        }
        /// <summary>
        /// The base views stay registered. The added registrator's ViewName must equal the string
        /// passed in CreateDefaultView.
        /// </summary>
        protected override void RegisterAvailableViewsCore(DevExpress.XtraGrid.Registrator.InfoCollection collection)
        {
            base.RegisterAvailableViewsCore(collection);
            collection.Add(new daldaLioViewInfoRegistrator());
        }

        private Boolean IsColumnVisible(String columnIf)
        {
            Boolean bretVal = true;

            if (columnIf.ssEmpty()) return (bretVal);

            // Unlike ssGridFunctionality.IsColumnVisible, the expression here has no argument
            // list. For Rules.Checker.Show, Rules and then Rules.Checker are tried as Dll or Exe
            // in cHomeDir, and Show is invoked with no arguments on a new Rules.Checker.
            String[] splitter = columnIf.Split('.');
            String TestDLL = "";
            Boolean fileFound = false;

            foreach (String spliter in splitter)
            {
                TestDLL += (TestDLL.ssEmpty() ? "" : ".") + spliter.Trim();
                foreach (String ext in extensions)
                {
                    if (System.IO.File.Exists(ssApp.oApp.cHomeDir + "\\" + TestDLL + "." + ext))
                    {
                        TestDLL = ssApp.oApp.cHomeDir + "\\" + TestDLL + "." + ext;
                        fileFound = true;
                        break;
                    }
                }
                if (fileFound) break;
            }
            if (!fileFound) return (bretVal);
            Assembly codeAssembly = Assembly.LoadFrom(TestDLL);
            string namespaceName = columnIf.Substring(0, columnIf.LastIndexOf('.'));
            string methodName = columnIf.Substring(columnIf.LastIndexOf('.') + 1);

            Type dynaClassType;
            object classInstance = codeAssembly.CreateInstance(namespaceName);
            dynaClassType = codeAssembly.GetType(namespaceName);
            bretVal = (Boolean)dynaClassType.GetMethod(methodName).Invoke(classInstance, null);
            return (bretVal);
        }

        public Boolean Prepare()
        {
            // The first view is cached on the first call. The cast throws if the main view is of
            // another type.
            if (gridView.ssIsNull())
            {
                gridView = (daldaLioViewControl)ViewCollection[0];
            }

            // Turning off auto width and always showing the horizontal scroll bar keeps the widths
            // computed below, instead of squeezing the columns into the grid's width.
            gridView.OptionsView.ColumnAutoWidth = false;
            gridView.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;

            ssGridViewProperties gvProperties= TorriRel;
            
            DataTable dtControls = ssFunctions.Xml2DataTable(ssResource.GetString(gvProperties.GridPrepare.XmlName, gvProperties.GridPrepare.AssemblyFileName), ssConstants.XmlString);
            foreach (DataRow drControl in dtControls.Rows)
            {
                DevExpress.XtraGrid.Columns.GridColumn MyGridColumn;
                // Only rows whose Type is FL, in any letter case and with spaces trimmed, become
                // columns.
                if (drControl["Type"].ToString().ToUpper().Trim() != "FL") continue;
                if (IsColumnVisible(drControl["ColumnIf"].ToString()))
                {
                    MyGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                    MyGridColumn.Name = drControl["ColName"].ToString();
                    MyGridColumn.Caption = drControl["Header"].ToString();
                    MyGridColumn.FieldName = drControl["ColName"].ToString();
                    // Width is ColLen times the cell font size truncated to an int. ColLen 12 with
                    // an 8.25 pt font gives 12 × 8 = 96 pixels. A ColLen that is not a number
                    // makes Convert.ToInt32 throw.
                    MyGridColumn.Width = (Convert.ToInt32(drControl["ColLen"]) * (int)MyGridColumn.AppearanceCell.Font.Size );
                    MyGridColumn.Visible = true;
                    // Columns are only appended, so each further call to Prepare adds another full
                    // set.
                    gridView.Columns.Add(MyGridColumn);
                }
            }
            return (true);
        }
    }
}
