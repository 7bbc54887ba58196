/*
 * Form-designer support for the garvaNor controls. ssDesigner is the common base: a parent-control
 * designer, so a control's children (exposed with EnableDesignMode by ssHelpDesigner and
 * ssOkCancelDesigner) can be selected and edited on their own. The single buttons need nothing
 * more, so their designers are plain subclasses.
 */
using System.Windows.Forms.Design;

namespace garvaNor.Designer
{
    internal class ssDesigner : ParentControlDesigner
    {
    }

    internal class ssOkDesigner : ssDesigner { }

    internal class ssCancelDesigner : ssDesigner { }

    internal class ssNewDesigner : ssDesigner { }

    internal class ssDeleteDesigner : ssDesigner { }

    internal class ssExitDesigner : ssDesigner { }
}
