/*
 * Declares a public ThemesProvider subclass whose only member is a parameterless constructor
 * calling the base one.
 */
namespace DevExpress.Web.ASPxThemes {
    using System.Web;
    using System.Web.UI;
    using DevExpress.Web;
    using DevExpress.Web.Internal;

    public class ThemesProviderEx : DevExpress.Web.Internal.ThemesProvider {

        public ThemesProviderEx() : base() { }
    }
}
