/*
 * Holds string constants that name column-definition attributes for a grid, gathered in one static
 * class so callers share a single spelling.
 */
using System;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;


namespace garvaNor.Controls
{
    static class ssGridXMLColumnDefination
    {
        /// <summary>
        /// Each value is the same as its identifier, so renaming a constant does not change the
        /// text it stands for.
        /// </summary>
        internal const string Type = "Type";
        internal const string DataTemplate = "DataTemplate";
        internal const string ColumnIf = "ColumnIf";
        internal const string ColumnHeader = "ColumnHeader";
        internal const string ColumnName = "ColumnName";
        internal const string ColumnDataType = "ColumnDataType";
        internal const string ColumnLength = "ColumnLength";
        internal const string ColumnDecimal = "ColumnDecimal";
    }
}
