/*
 * Makes the OK and Cancel buttons inside an ssOkCancel control individually selectable and
 * editable in the form designer.
 */
#region

using System.ComponentModel;

#endregion

namespace garvaNor.Designer
{
    internal class ssOkCancelDesigner : ssDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            if (Control is ssOkCancel)
            {
                EnableDesignMode(((ssOkCancel) Control).btnOk, "btnOk");
                EnableDesignMode(((ssOkCancel) Control).btnCancel, "btnCancel");
            }
        }
    }
}
