// Stand-in for DevExpress (DevExpress.Utils v14.2), written from the callers in 001_garvaNor.
namespace DevExpress.Utils
{
    /// <summary>A three-state switch: Default leaves the choice to the control.</summary>
    public enum DefaultBoolean { Default, True, False }
}
