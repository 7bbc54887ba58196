/*
 * Makes GridPrepare expandable in the property grid. Editing XmlName or AssemblyFileName rebuilds
 * the object through CreateInstance instead of changing the existing instance.
 */
using System;
using System.Collections;
using System.ComponentModel;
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
    public class GridPrepareExpandableObjectConverter : ExpandableObjectConverter
    {
        public override Boolean GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            base.GetCreateInstanceSupported(context);
            return (true);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            base.CreateInstance(context, propertyValues);
            // Both keys must be present with non-null values, or ToString throws a
            // NullReferenceException. Only these two values are carried into the new object.
            return new GridPrepare()
            {
                XmlName = propertyValues["XmlName"].ToString(),
                AssemblyFileName = propertyValues["AssemblyFileName"].ToString()
            };
        }
    }
}
