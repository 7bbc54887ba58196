/*
 * Makes the picture editor and the label inside an ssHelp control individually selectable and
 * editable in the form designer.
 */
namespace garvaNor.Designer
{
    #region

    using System.ComponentModel;

    #endregion

    internal class ssHelpDesigner : ssDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            if (Control is ssHelp)
            {
                EnableDesignMode(((ssHelp) Control).pictureEdit, "ssPictureEdit");
                EnableDesignMode(((ssHelp) Control).label, "ssLabel");
            }
        }
    }
}
