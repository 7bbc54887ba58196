/*
 * DevExpress GridView subclass that reports its own view name; the parameterless constructor
 * passes a null grid to the grid overload.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace garvaNor
{
   public class daldaLioViewControl : GridView
   {
      public daldaLioViewControl() : this(null)
      {
      }

      public daldaLioViewControl(GridControl grid) : base(grid)
      {
      }

      protected override string ViewName
      {
         get { return "daldaLioViewControl"; }
      }
   }
}
